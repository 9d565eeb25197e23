/*
 * Registers AutoMapper maps that turn issue-type API DTOs into domain models, and the domain view
 * model back into a DTO. Create and update DTOs become domain commands. Page, sort and filter DTOs
 * become filter objects through a chain of base maps joined with IncludeBase. The derived maps
 * inherit the base maps' member settings, and a switch converts the sort enum between layers.
 */
using AutoMapper;

using Obverel.ApiV2.Site.Models.DTO.IssueTypes;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.IssueTypes;

namespace Obverel.ApiV2.Site.Mappers;

public class IssueTypeDTOMappingProfile : Profile
{
    public IssueTypeDTOMappingProfile()
    {
        //Issue Types
        CreateMap<UpdateIssueTypeDTO, UpdateIssueType>()
            .ForMember(dest => dest.Id,
                opt => opt.Ignore())
            .ForMember(dest => dest.Iid,
                opt => opt.Ignore());

        CreateMap<CreateIssueTypeDTO, CreateIssueType>();

        //view issue types
        CreateMap<ViewIssueType, IssueTypeDTO>();
        //filters
        CreateMap<IssueTypePageAndSortDTO, Sort<IssueTypeSortOptions>>()
            .ForMember(dest => dest.Field,
                opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction,
                opt => opt.MapFrom(src => src.SortDirection));

        // ConvertUsing replaces member-by-member mapping, so every enum conversion between these
        // two types runs through MapIssueTypeSortOptions.
        CreateMap<IssueTypeSortOptionsDTO, IssueTypeSortOptions>()
            .ConvertUsing(value => MapIssueTypeSortOptions(value));

        // Every criterion member is ignored, so a request carrying only paging and sorting yields
        // an IssueTypeFilter whose criteria keep the destination's defaults.
        CreateMap<IssueTypePageAndSortDTO, IssueTypeFilter>()
            .IncludeBase<IssueTypePageAndSortDTO, AdvancedFilter<IssueTypeFilter>>()
            .ForMember(dest => dest.Iid,
                opt => opt.Ignore())
            .ForMember(dest => dest.Name,
                opt => opt.Ignore())
            .ForMember(dest => dest.IssueFormIid,
                opt => opt.Ignore())
            .ForMember(dest => dest.DisplayOrder,
                opt => opt.Ignore())
            .ForMember(dest => dest.CreatedByUserIid,
                opt => opt.Ignore())
            .ForMember(dest => dest.CreatedDate,
                opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedDate,
                opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedByUserIid,
                opt => opt.Ignore())
            .ForMember(dest => dest.IsActive,
                opt => opt.Ignore())
            .ForMember(dest => dest.TooltipIsAgentOnly,
                opt => opt.Ignore());

        // No criterion is ignored here, so the filter DTO's fields map to IssueTypeFilter by
        // matching names. IncludeBase requires IssueTypeFilterDTO to derive from
        // IssueTypePageAndSortDTO.
        CreateMap<IssueTypeFilterDTO, IssueTypeFilter>()
            .IncludeBase<IssueTypePageAndSortDTO, AdvancedFilter<IssueTypeFilter>>();

        // Filter stays ignored, as inherited from the base map, so a root filter built from paging
        // and sorting alone carries no nested criteria.
        CreateMap<IssueTypePageAndSortDTO, IssueTypeRootFilter>()
            .IncludeBase<IssueTypePageAndSortDTO, AdvancedRootFilter<IssueTypeFilter, IssueTypeSortOptions>>();

        // Mapping the whole source into Filter reuses the IssueTypeFilterDTO-to-IssueTypeFilter
        // map and overrides the base map's Ignore on Filter.
        CreateMap<IssueTypeFilterDTO, IssueTypeRootFilter>()
            .IncludeBase<IssueTypePageAndSortDTO, AdvancedRootFilter<IssueTypeFilter, IssueTypeSortOptions>>()
            .ForMember(dest => dest.Filter,
                opt => opt.MapFrom(src => src));

        // Sort is built from the whole DTO through the Sort map, which copies SortField to Field
        // and SortDirection to Direction. Sorts and ReturnAll are never set by mapping.
        CreateMap<IssueTypePageAndSortDTO, AdvancedRootFilter<IssueTypeFilter, IssueTypeSortOptions>>()
            .ForMember(dest => dest.Sort,
                opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.Sorts,
                opt => opt.Ignore())
            .ForMember(dest => dest.ReturnAll,
                opt => opt.Ignore())
            .ForMember(dest => dest.Filter,
                opt => opt.Ignore());

        // The query-composition members are ignored, so a mapped filter keeps their default values
        // rather than reading them from the DTO.
        CreateMap<IssueTypePageAndSortDTO, AdvancedFilter<IssueTypeFilter>>()
            .ForMember(dest => dest.NegateAll,
                opt => opt.Ignore())
            .ForMember(dest => dest.QueryOperator,
                opt => opt.Ignore())
            .ForMember(dest => dest.NestedFilters,
                opt => opt.Ignore());
    }


    /// <summary>
    /// Any value with no named case falls back to Iid instead of throwing. For example,
    /// (IssueTypeSortOptionsDTO)99 maps to IssueTypeSortOptions.Iid.
    /// </summary>
    private static IssueTypeSortOptions MapIssueTypeSortOptions(IssueTypeSortOptionsDTO value) => value switch
    {
        IssueTypeSortOptionsDTO.Iid => IssueTypeSortOptions.Iid,
        IssueTypeSortOptionsDTO.Name => IssueTypeSortOptions.Name,
        IssueTypeSortOptionsDTO.DisplayOrder => IssueTypeSortOptions.DisplayOrder,
        IssueTypeSortOptionsDTO.IssueFormIid => IssueTypeSortOptions.IssueFormIid,
        IssueTypeSortOptionsDTO.CreatedByUserIid => IssueTypeSortOptions.CreatedByUserIid,
        IssueTypeSortOptionsDTO.CreatedDate => IssueTypeSortOptions.CreatedDate,
        IssueTypeSortOptionsDTO.ModifiedByUserIid => IssueTypeSortOptions.ModifiedByUserIid,
        IssueTypeSortOptionsDTO.ModifiedDate => IssueTypeSortOptions.ModifiedDate,
        IssueTypeSortOptionsDTO.TooltipIsAgentOnly => IssueTypeSortOptions.TooltipIsAgentOnly,
        IssueTypeSortOptionsDTO.IsActive => IssueTypeSortOptions.IsActive,

        _ => IssueTypeSortOptions.Iid,
    };


}
