/*
 * Builds AutoMapper maps both ways between the MenuItem entity and ReadMenuItemDTO. The entity's
 * RecordID travels as the DTO's MenuItemID, and same-named members map directly.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.MenuItemModels;
using Obverel.DataModels.DTOs;
using ObveRel.Common;

namespace Obverel.DataModels
{
    class MenuItemProfile : Profile
    {
        public MenuItemProfile()
        {
            // ID, ExtensionData and Metadata have no entity source, so they stay at their
            // defaults. Ignoring them also keeps configuration validation from reporting them as
            // unmapped.
            CreateMap<MenuItem, ReadMenuItemDTO>()
                .ForMember(dto => dto.ID, entity => { entity.Ignore(); })
                .ForMember(dto => dto.ExtensionData, entity => { entity.Ignore(); })
                .ForMember(dto => dto.Metadata, entity => { entity.Ignore(); })
                .ForMember(dto => dto.MenuItemID, entity => { entity.MapFrom(x => x.RecordID); })
                .ForMember(dto => dto.MenuID, entity => { entity.MapFrom(x => x.MenuID); })
                .ForMember(dto => dto.MenuName, entity => { entity.MapFrom(x => x.MenuName); })
                .ForMember(dto => dto.MenuPage, entity => { entity.MapFrom(x => x.MenuPage); });

            // ObjectState is skipped, so mapping a DTO onto an existing entity keeps that entity's
            // state.
            CreateMap<ReadMenuItemDTO, MenuItem>()
                .ForMember(entity => entity.ObjectState, dto => { dto.Ignore(); })
                .ForMember(entity => entity.RecordID, dto => { dto.MapFrom(x => x.MenuItemID); })
                .ForMember(entity => entity.MenuID, dto => { dto.MapFrom(x => x.MenuID); })
                .ForMember(entity => entity.MenuName, dto => { dto.MapFrom(x => x.MenuName); })
                .ForMember(entity => entity.MenuPage, dto => { dto.MapFrom(x => x.MenuPage); });
        }
    }
}
