/*
 * Defines two-way AutoMapper mappings between the ServiceLevelTerm entity and its read DTO, where
 * several members have different names on each side. Each renamed pair
 * (SLTermsID/ServiceLevelTermID, SLID/ServiceLevelID, UseSystemOffDates/CanUseSystemOffDates) is
 * configured in both directions, so a round trip keeps those values.
 */
using AutoMapper;

using ObveRel.Common;

using Obverel.API.Data.Models.Models.ServiceLevelTermModels;
using Obverel.DataModels.DTOs;


namespace Obverel.DataModels
{
    class ServiceLevelTermProfile : Profile
    {
        public ServiceLevelTermProfile()
        {
            // Members not listed here map by matching names. ID, ExtensionData and Metadata are
            // left at their defaults on the DTO.
            CreateMap<ServiceLevelTerm, ReadServiceLevelTermDTO>()
                  .ForMember(dto => dto.ID, entity => { entity.Ignore(); }) 
                  .ForMember(dto => dto.ServiceLevelTermID, entity => { entity.MapFrom(x => x.SLTermsID); }) 
                  .ForMember(dto => dto.ServiceLevelID, entity => { entity.MapFrom(x => x.SLID); })
                  .ForMember(dto => dto.CanUseSystemOffDates, entity => { entity.MapFrom(x => x.UseSystemOffDates); }) 
                  .ForMember(dto => dto.ExtensionData, entity => { entity.Ignore(); })
                  .ForMember(dto => dto.Metadata, entity => { entity.Ignore(); });

            // Besides the audit fields and ObjectState, CoverageStartTime and CoverageEndTime are
            // ignored. A DTO mapped onto an existing entity therefore never changes its coverage
            // times.
            CreateMap<ReadServiceLevelTermDTO, ServiceLevelTerm>()
                .ForMember(entity => entity.CreatedBy, dto => { dto.Ignore(); })
                .ForMember(entity => entity.CreatedDate, dto => { dto.Ignore(); })
                .ForMember(entity => entity.ModifiedBy, dto => { dto.Ignore(); })
                .ForMember(entity => entity.ModifiedDate, dto => { dto.Ignore(); })
                .ForMember(entity => entity.CoverageStartTime, dto => { dto.Ignore(); })
                .ForMember(entity => entity.CoverageEndTime, dto => { dto.Ignore(); })
                .ForMember(entity => entity.SLTermsID, dto => { dto.MapFrom(x => x.ServiceLevelTermID); })
                .ForMember(entity => entity.SLID, dto => { dto.MapFrom(x => x.ServiceLevelID); })
                .ForMember(entity => entity.UseSystemOffDates, dto => { dto.MapFrom(x => x.CanUseSystemOffDates); })
                .ForMember(entity => entity.ObjectState, dto => { dto.Ignore(); });
        }
    }
}
