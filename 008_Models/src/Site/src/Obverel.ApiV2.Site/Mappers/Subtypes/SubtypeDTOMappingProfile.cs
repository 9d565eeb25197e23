/*
 * Translates subtype API DTOs into domain commands, filters and sort settings for AutoMapper, and
 * maps view models and create commands back to DTOs. Create and update DTOs become commands, with
 * Level and identity members left unset. Page-and-sort and filter DTOs become filter objects
 * through IncludeBase chains, so settings in the AdvancedFilter and AdvancedRootFilter maps carry
 * into the subtype-specific maps. Sort fields pass through a switch converter that falls back to
 * Iid.
 */
namespace Obverel.ApiV2.Site.Mappers;

using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.Subtypes;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Subtypes;
using AutoMapper;

public class SubtypeDTOMappingProfile : Profile
{
    /// <summary>
    /// AutoMapper reads every CreateMap registered here when the profile is loaded; IncludeBase
    /// links are resolved against the whole configuration, not in call order.
    /// </summary>
    public SubtypeDTOMappingProfile()
    {
         // Complement our DTOs with mappings into our domain models
         CreateMap<ViewSubtype, SubtypeDTO>();
         // Ignore marks Level as deliberately unmapped, so it keeps its default and configuration
         // validation does not report it.
         CreateMap<CreateSubtypeDTO, CreateSubType>()
                .ForMember(dest => dest.Level,
                    opt => opt.Ignore())
                .ForMember(dest => dest.Name,
                    opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.DisplayOrder,
                    opt => opt.MapFrom(src => src.DisplayOrder))
                .ForMember(dest => dest.ParentIid,
                    opt => opt.MapFrom(src => src.ParentIid));
         // Reverse map back to the create DTO; only members that have a same-named counterpart on
         // the DTO are copied.
         CreateMap<CreateSubType, CreateSubtypeDTO>();
		 
		 // SortField goes through the enum converter below, and SortDirection is copied into
		 // Direction.
		 CreateMap<SubtypePageAndSortDTO, Sort<SubtypeSortOptions>>()
            .ForMember(dest => dest.Field,
                opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction,
                opt => opt.MapFrom(src => src.SortDirection));

         // ConvertUsing replaces member-by-member mapping with the switch, so each enum value is
         // translated by case rather than by name or number.
         CreateMap<SubtypeSortOptionsDTO, SubtypeSortOptions>()
            .ConvertUsing(value => MapSubtypeSortOptions(value));

         // A page-and-sort DTO carries no field criteria, so every field criterion is ignored. The
         // base AdvancedFilter members are ignored as well, so the result holds only default
         // values.
         CreateMap<SubtypePageAndSortDTO, SubtypeFilter>()
            .IncludeBase<SubtypePageAndSortDTO, AdvancedFilter<SubtypeFilter>>()
            .ForMember(dest => dest.Iid,
                opt => opt.Ignore())
            .ForMember(dest => dest.Name,
                opt => opt.Ignore())
            .ForMember(dest => dest.ParentIid,
                opt => opt.Ignore())
            .ForMember(dest => dest.DisplayOrder,
                opt => opt.Ignore())
            .ForMember(dest => dest.CreatedByUserIid,
                opt => opt.Ignore())
            .ForMember(dest => dest.CreatedDate,
                opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedByUserIid,
                opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedDate,
                opt => opt.Ignore())
            .ForMember(dest => dest.Tooltip,
                opt => opt.Ignore())
            .ForMember(dest => dest.TooltipIsAgentOnly,
                opt => opt.Ignore())
            .ForMember(dest => dest.IsActive,
                opt => opt.Ignore());
         // IncludeBase only accepts types derived from the named bases, so SubtypeFilterDTO must
         // derive from SubtypePageAndSortDTO; its same-named criteria map by convention.
         CreateMap<SubtypeFilterDTO, SubtypeFilter>()
            .IncludeBase<SubtypePageAndSortDTO, AdvancedFilter<SubtypeFilter>>();
         CreateMap<SubtypePageAndSortDTO, SubtypeRootFilter>()
            .IncludeBase<SubtypePageAndSortDTO, AdvancedRootFilter<SubtypeFilter, SubtypeSortOptions>>();
         // Filter is mapped from the whole source, which runs the map above, so the DTO's criteria
         // end up in the nested Filter while Sort comes from the base map.
         CreateMap<SubtypeFilterDTO, SubtypeRootFilter>()
            .IncludeBase<SubtypePageAndSortDTO, AdvancedRootFilter<SubtypeFilter, SubtypeSortOptions>>()
            .ForMember(dest => dest.Filter,
                opt => opt.MapFrom(src => src));
        // Sort is built from the whole DTO through the Sort map above. Sorts, ReturnAll and Filter
        // stay at their defaults unless a derived map, such as the one above, overrides them.
        CreateMap<SubtypePageAndSortDTO, AdvancedRootFilter<SubtypeFilter, SubtypeSortOptions>>()
            .ForMember(dest => dest.Sorts,
                opt => opt.Ignore())
            .ForMember(dest => dest.Sort,
                opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.ReturnAll,
                opt => opt.Ignore())
            .ForMember(dest => dest.Filter,
                opt => opt.Ignore());
        CreateMap<SubtypePageAndSortDTO, AdvancedFilter<SubtypeFilter>>()
            .ForMember(dest => dest.NegateAll,
                opt => opt.Ignore())
            .ForMember(dest => dest.QueryOperator,
                opt => opt.Ignore())
            .ForMember(dest => dest.NestedFilters,
                opt => opt.Ignore());
        // Id, Iid and Level are not taken from the DTO, so any identity or level must be assigned
        // outside this mapping.
        CreateMap<UpdateSubtypeDTO, UpdateSubtype>()
            .ForMember(dest => dest.Id,
                opt => opt.Ignore())
            .ForMember(dest => dest.Iid,
                opt => opt.Ignore())
            .ForMember(dest => dest.Name,
                opt => opt.MapFrom(src => src.Name))
            .ForMember(dest => dest.ParentIid,
                opt => opt.MapFrom(src => src.ParentIid))
            .ForMember(dest => dest.DisplayOrder,
                opt => opt.MapFrom(src => src.DisplayOrder))
            .ForMember(dest => dest.Tooltip,
                opt => opt.MapFrom(src => src.Tooltip))
            .ForMember(dest => dest.TooltipIsAgentOnly,
                opt => opt.MapFrom(src => src.TooltipIsAgentOnly))
            .ForMember(dest => dest.Level,
                opt => opt.Ignore());
    }

    private static SubtypeSortOptions MapSubtypeSortOptions(SubtypeSortOptionsDTO value)
    {
         // Any value with no matching case falls back to Iid instead of throwing; for example,
         // (SubtypeSortOptionsDTO)99 sorts by Iid.
         return value switch 
         {
             SubtypeSortOptionsDTO.Iid => SubtypeSortOptions.Iid,
             SubtypeSortOptionsDTO.Name => SubtypeSortOptions.Name,
             SubtypeSortOptionsDTO.ParentIid => SubtypeSortOptions.ParentIid,
             SubtypeSortOptionsDTO.DisplayOrder => SubtypeSortOptions.DisplayOrder,
             SubtypeSortOptionsDTO.CreatedByUserIid => SubtypeSortOptions.CreatedByUserIid,
             SubtypeSortOptionsDTO.CreatedDate => SubtypeSortOptions.CreatedDate,
             SubtypeSortOptionsDTO.ModifiedByUserIid => SubtypeSortOptions.ModifiedByUserIid,
             SubtypeSortOptionsDTO.ModifiedDate => SubtypeSortOptions.ModifiedDate,
             SubtypeSortOptionsDTO.Tooltip => SubtypeSortOptions.Tooltip,
             SubtypeSortOptionsDTO.TooltipIsAgentOnly => SubtypeSortOptions.TooltipIsAgentOnly,
             SubtypeSortOptionsDTO.IsActive => SubtypeSortOptions.IsActive,
             _ => SubtypeSortOptions.Iid
         };
    }
}
