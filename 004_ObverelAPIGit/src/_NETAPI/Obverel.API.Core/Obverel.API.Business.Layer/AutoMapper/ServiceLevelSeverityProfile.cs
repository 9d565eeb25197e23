/*
 * Defines two-way AutoMapper mappings between the ServiceLevelSeverity entity and its read DTO.
 * Members that are not configured here are matched by name.
 */
using AutoMapper;

using ObveRel.Common;

using Obverel.API.Data.Models.Models.ServiceLevelSeverityModels;
using Obverel.DataModels.DTOs;


namespace Obverel.DataModels
{
    class ServiceLevelSeverityProfile : Profile
    {
        public ServiceLevelSeverityProfile()
        {
            // ID, ExtensionData and Metadata are ignored, so they keep their default values on the
            // DTO and do not need a matching source member.
            CreateMap<ServiceLevelSeverity, ReadServiceLevelSeverityDTO>()
                .ForMember(dto => dto.ID, entity => { entity.Ignore(); })
                .ForMember(dto => dto.ExtensionData, entity => { entity.Ignore(); })
                .ForMember(dto => dto.Metadata, entity => { entity.Ignore(); });

            // Audit fields and ObjectState are not taken from the DTO. Mapping onto an existing
            // entity leaves them unchanged, and a new entity keeps their defaults.
            CreateMap<ReadServiceLevelSeverityDTO, ServiceLevelSeverity>()            
                .ForMember(entity => entity.CreatedBy, dto => { dto.Ignore(); })
                .ForMember(entity => entity.CreatedDate, dto => { dto.Ignore(); })
                .ForMember(entity => entity.ModifiedBy, dto => { dto.Ignore(); })
                .ForMember(entity => entity.ModifiedDate, dto => { dto.Ignore(); })
                .ForMember(entity => entity.ObjectState, dto => { dto.Ignore(); });
        }
    }
}
