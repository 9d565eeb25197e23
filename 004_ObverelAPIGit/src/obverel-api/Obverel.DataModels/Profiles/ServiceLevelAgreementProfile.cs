/*
 * Defines AutoMapper mappings in both directions between the ServiceLevelAgreement entity and
 * ReadServiceLevelAgreementDTO. Only the identifier fields are renamed; other members match by
 * name.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.ServiceLevelAgreementModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
    internal class ServiceLevelAgreementProfile : Profile
    {
        public ServiceLevelAgreementProfile()
        {
            #region Model to DTO
            // SLAID and SLID are renamed onto the DTO's longer names. ID, ExtensionData and
            // Metadata have no source and stay at their defaults, so configuration validation does
            // not flag them as unmapped.
            CreateMap<ServiceLevelAgreement, ReadServiceLevelAgreementDTO>()
               .ForMember(dto => dto.ServiceLevelAgreementID, entity => entity.MapFrom(x => x.SLAID))
               .ForMember(dto => dto.ServiceLevelID, entity => entity.MapFrom(x => x.SLID))
               .ForMember(dto => dto.ID, entity => entity.Ignore())
               .ForMember(dto => dto.ExtensionData, entity => entity.Ignore())
               .ForMember(dto => dto.Metadata, entity => entity.Ignore())
               ;
            #endregion

            #region DTO to Model
            // The reverse map brings back only the renamed IDs and matching fields. When mapping
            // onto an existing entity, the ignored audit fields and ObjectState keep their current
            // values.
            CreateMap<ReadServiceLevelAgreementDTO, ServiceLevelAgreement>()
               .ForMember(entity => entity.SLAID, dto => dto.MapFrom(x => x.ServiceLevelAgreementID))
               .ForMember(entity => entity.SLID, dto => dto.MapFrom(x => x.ServiceLevelID))
               .ForMember(entity => entity.CreatedBy, dto => dto.Ignore())
               .ForMember(entity => entity.CreatedDate, dto => dto.Ignore())
               .ForMember(entity => entity.ModifiedBy, dto => dto.Ignore())
               .ForMember(entity => entity.ModifiedDate, dto => dto.Ignore())
               .ForMember(entity => entity.ObjectState, dto => dto.Ignore())
               ;
            #endregion
        }
    }
}
