/*
 * AutoMapper profile that turns the API layer's priority request DTOs into domain models and
 * domain view priorities into response DTOs. Page-and-sort and filter DTOs become domain filter,
 * root-filter and sort objects, and create and update DTOs become domain commands. The filter maps
 * are layered with IncludeBase, so derived maps inherit the Ignore and MapFrom settings of their
 * base maps. Destination members marked Ignore are never read from the source, which also keeps
 * AutoMapper's configuration validation from reporting them as unmapped.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.Priorities;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Priorities;

namespace Obverel.ApiV2.Site.Mappers;

public class PriorityDTOMappingProfile : Profile
{
    public PriorityDTOMappingProfile()
    {
        // Uses convention mapping only, so every PriorityDTO member is filled from a ViewPriority
        // member with the same name.
        CreateMap<ViewPriority, PriorityDTO>();

        CreateMap<PriorityPageAndSortDTO, Sort<PrioritySortOptions>>()
            .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

        // ConvertUsing sends every sort enum conversion through the explicit switch below instead
        // of AutoMapper's own enum mapping, so an unexpected value falls back to Iid rather than
        // failing.
        CreateMap<PrioritySortOptionsDTO, PrioritySortOptions>().ConvertUsing(
            value => MapPrioritySortOptions(value)
        );

        // Filter mapping from DTO to domain
        CreateMap<PriorityPageAndSortDTO, PriorityFilter>()
            .ForMember(dest => dest.Id, opt => opt.Ignore())
            .ForMember(dest => dest.Iid, opt => opt.Ignore())
            .ForMember(dest => dest.Name, opt => opt.Ignore())
            .ForMember(dest => dest.DisplayOrder, opt => opt.Ignore())
            .ForMember(dest => dest.Message, opt => opt.Ignore())
            .ForMember(dest => dest.Color, opt => opt.Ignore())
            .ForMember(dest => dest.CreatedByUserIid, opt => opt.Ignore())
            .ForMember(dest => dest.CreatedDate, opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedByUserIid, opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedDate, opt => opt.Ignore())
            .ForMember(dest => dest.NegateAll, opt => opt.Ignore())
            .ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
            .ForMember(dest => dest.NestedFilters, opt => opt.Ignore());

        CreateMap<PriorityFilterDTO, PriorityFilter>()
            .IncludeBase<PriorityPageAndSortDTO, AdvancedFilter<PriorityFilter>>();
        CreateMap<PriorityPageAndSortDTO, PriorityRootFilter>()
            .IncludeBase<PriorityPageAndSortDTO, AdvancedRootFilter<PriorityFilter, PrioritySortOptions>>();
        CreateMap<PriorityFilterDTO, PriorityRootFilter>()
            .IncludeBase<PriorityPageAndSortDTO, PriorityRootFilter>()
            .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src));
        CreateMap<PriorityPageAndSortDTO, AdvancedRootFilter<PriorityFilter, PrioritySortOptions>>()
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.ReturnAll, opt => opt.Ignore())
            .ForMember(dest => dest.Filter, opt => opt.Ignore());
        CreateMap<PriorityPageAndSortDTO, AdvancedFilter<PriorityFilter>>()
            .ForMember(dest => dest.NegateAll, opt => opt.Ignore())
            .ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
            .ForMember(dest => dest.NestedFilters, opt => opt.Ignore());

        #region Create

        CreateMap<CreatePriorityDTO, Domain.Models.Priorities.CreatePriority>()
            .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
            .ForMember(dest => dest.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder))
            .ForMember(dest => dest.Message, opt => opt.MapFrom(src => src.Message))
            .ForMember(dest => dest.Color, opt => opt.MapFrom(src => src.Color));

        #endregion

        #region Update

        // Id and Iid are not taken from the DTO, so after mapping they keep the destination's
        // default values.
        CreateMap<UpdatePriorityDTO, Domain.Models.Priorities.UpdatePriority>()
            .ForMember(dst => dst.Id, opt => opt.Ignore())
            .ForMember(dst => dst.Iid, opt => opt.Ignore())
            .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
            .ForMember(dst => dst.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder))
            .ForMember(dst => dst.Message, opt => opt.MapFrom(src => src.Message))
            .ForMember(dst => dst.Color, opt => opt.MapFrom(src => src.Color));

        #endregion
    }

    private static PrioritySortOptions MapPrioritySortOptions(PrioritySortOptionsDTO value)
    {
        // Each DTO member maps to the domain member with the same name. Any other value, such as
        // an undefined integer cast to the DTO enum, becomes Iid.
        return value switch
        {
            PrioritySortOptionsDTO.Iid => PrioritySortOptions.Iid,
            PrioritySortOptionsDTO.Name => PrioritySortOptions.Name,
            PrioritySortOptionsDTO.Message => PrioritySortOptions.Message,
            PrioritySortOptionsDTO.Color => PrioritySortOptions.Color,
            PrioritySortOptionsDTO.DisplayOrder => PrioritySortOptions.DisplayOrder,
            PrioritySortOptionsDTO.CreatedByUserIid => PrioritySortOptions.CreatedByUserIid,
            PrioritySortOptionsDTO.CreatedDate => PrioritySortOptions.CreatedDate,
            PrioritySortOptionsDTO.ModifiedByUserIid => PrioritySortOptions.ModifiedByUserIid,
            PrioritySortOptionsDTO.ModifiedDate => PrioritySortOptions.ModifiedDate,
            _ => PrioritySortOptions.Iid
        };
    }
}
