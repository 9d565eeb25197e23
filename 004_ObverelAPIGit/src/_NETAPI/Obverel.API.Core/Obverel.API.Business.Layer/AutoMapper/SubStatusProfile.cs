/*
 * Defines two-way AutoMapper mappings between the SubStatus entity and its read DTO. The entity's
 * SubStatus_ member is paired with the DTO's SubStatusName.
 */
using AutoMapper;

using ObveRel.Common;

using Obverel.API.Data.Models.Models.SubStatusModels;
using Obverel.DataModels.DTOs;


namespace Obverel.DataModels
{
    class SubStatusProfile : Profile
    {
        public SubStatusProfile()
        {
            // SubStatus_ cannot match SubStatusName by name, so it is mapped explicitly. ID,
            // ExtensionData and Metadata stay at their defaults on the DTO.
            CreateMap<SubStatus, ReadSubStatusDTO>()
                .ForMember(dto => dto.SubStatusName, entity => { entity.MapFrom(x => x.SubStatus_); })
                .ForMember(dto => dto.ID, entity => { entity.Ignore(); })
                .ForMember(dto => dto.ExtensionData, entity => { entity.Ignore(); })
                .ForMember(dto => dto.Metadata, entity => { entity.Ignore(); });

            // Writes SubStatusName back into SubStatus_ and ignores the audit fields and
            // ObjectState, so those are never taken from the DTO.
            CreateMap<ReadSubStatusDTO, SubStatus>()
                .ForMember(entity => entity.SubStatus_, dto => { dto.MapFrom(x => x.SubStatusName); })
                .ForMember(entity => entity.CreatedBy, dto => { dto.Ignore(); })
                .ForMember(entity => entity.CreatedDate, dto => { dto.Ignore(); })
                .ForMember(entity => entity.ModifiedBy, dto => { dto.Ignore(); })
                .ForMember(entity => entity.ModifiedDate, dto => { dto.Ignore(); })
                .ForMember(entity => entity.ObjectState, dto => { dto.Ignore(); });
        }
    }
}
