/*
 * Sets up AutoMapper mappings both ways between the Priority data entity and ReadPriorityDTO,
 * pairing Priority_ with PriorityName and PriorityOrder with DisplayOrder.
 */
using AutoMapper;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels {
    class PriorityProfile : Profile {
        public PriorityProfile() {
            // Entity to DTO: ID, ExtensionData and Metadata are ignored, so they keep whatever the
            // destination DTO holds (defaults on a new DTO). AutoMapper's configuration validation
            // also stops reporting them as unmapped.
            CreateMap<Obverel.API.Data.Models.Models.PriorityModels.Priority, ReadPriorityDTO>()
                .ForMember(dto => dto.PriorityName, entity => entity.MapFrom(x => x.Priority_))
                .ForMember(dto => dto.DisplayOrder, entity => entity.MapFrom(x => x.PriorityOrder))
                .ForMember(dto => dto.ID, entity => entity.Ignore())
                .ForMember(dto => dto.ExtensionData, entity => entity.Ignore())
                .ForMember(dto => dto.Metadata, entity => entity.Ignore());

            // DTO to entity: the audit fields and ObjectState are ignored, so mapping a DTO onto
            // an existing entity leaves those values unchanged.
            CreateMap<ReadPriorityDTO, Obverel.API.Data.Models.Models.PriorityModels.Priority>()
               .ForMember(entity => entity.Priority_, dto => dto.MapFrom(x => x.PriorityName))
                   .ForMember(entity => entity.PriorityOrder, dto => dto.MapFrom(x => x.DisplayOrder))
                     .ForMember(entity => entity.CreatedBy, dto => dto.Ignore())
                     .ForMember(entity => entity.CreatedDate, dto => dto.Ignore())
                     .ForMember(entity => entity.ModifiedBy, dto => dto.Ignore())
                     .ForMember(entity => entity.ModifiedDate, dto => dto.Ignore())
                     .ForMember(entity => entity.ObjectState, dto => dto.Ignore());
        }

    }
}
