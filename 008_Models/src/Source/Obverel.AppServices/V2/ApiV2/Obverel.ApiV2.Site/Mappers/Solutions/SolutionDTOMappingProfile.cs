/*
 * AutoMapper profile that converts the API's solution DTOs into domain solution, update, sort and
 * filter objects, and maps some of them back. A paging-and-sort or filter DTO becomes a
 * SolutionRootFilter. Its Sort is built from the same DTO through the Sort map, and its Filter
 * through the SolutionFilter map. Shared member settings live in the two generic base maps, which
 * the derived maps pull in with IncludeBase. Sort-option enums are translated by a switch rather
 * than by name matching.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Solutions;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Solutions;

namespace Obverel.ApiV2.Site.Mappers
{
    public class SolutionDTOMappingProfile : Profile
    {
        public SolutionDTOMappingProfile()
        {
            // ReverseMap adds the opposite direction, so both maps match members by name either
            // way.
            CreateMap<ViewSolution, SolutionDTO>()
                .ReverseMap();

            CreateMap<CreateSolutionDTO, SolutionBase>()
                .ReverseMap();

            CreateMap<SolutionPageAndSortDTO, Sort<SolutionSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // ConvertUsing replaces member-by-member mapping, so every sort-option conversion goes
            // through the switch below.
            CreateMap<SolutionSortOptionsDTO, SolutionSortOptions>()
                .ConvertUsing(value => MapSolutionSortOptions(value));

            // A page-and-sort request carries no field criteria, so each field member of the
            // filter is ignored and keeps its default value. The remaining members come through
            // the AdvancedFilter base map.
            CreateMap<SolutionPageAndSortDTO, SolutionFilter>()
              .IncludeBase<SolutionPageAndSortDTO, AdvancedFilter<SolutionFilter>>()
              .ForMember(src => src.Iid, opt => opt.Ignore())
              .ForMember(src => src.Id, opt => opt.Ignore())
              .ForMember(src => src.Name, opt => opt.Ignore())
              .ForMember(src => src.Description, opt => opt.Ignore())
              .ForMember(src => src.DisplayOrder, opt => opt.Ignore())
              .ForMember(src => src.CreatedBy, opt => opt.Ignore())
              .ForMember(src => src.CreatedByUserIid, opt => opt.Ignore())
              .ForMember(src => src.CreatedDate, opt => opt.Ignore())
              .ForMember(src => src.ModifiedBy, opt => opt.Ignore())
              .ForMember(src => src.ModifiedByUserIid, opt => opt.Ignore())
              .ForMember(src => src.ModifiedDate, opt => opt.Ignore());

            // The filter DTO supplies field criteria by matching names. CreatedBy, ModifiedBy and
            // Description are never copied from it, so those criteria stay unset even when sent.
            CreateMap<SolutionFilterDTO, SolutionFilter>()
              .IncludeBase<SolutionPageAndSortDTO, AdvancedFilter<SolutionFilter>>()
              .ForMember(src => src.CreatedBy, opt => opt.Ignore())
              .ForMember(src => src.ModifiedBy, opt => opt.Ignore())
              .ForMember(src => src.Description, opt => opt.Ignore());

            // Inherits the root base map, so Sort is filled from the request and Filter stays
            // unset.
            CreateMap<SolutionPageAndSortDTO, SolutionRootFilter>()
              .IncludeBase<SolutionPageAndSortDTO, AdvancedRootFilter<SolutionFilter, SolutionSortOptions>>();

            // Overrides the inherited Filter ignore by passing the whole DTO into the
            // SolutionFilterDTO-to-SolutionFilter map.
            CreateMap<SolutionFilterDTO, SolutionRootFilter>()
              .IncludeBase<SolutionPageAndSortDTO, AdvancedRootFilter<SolutionFilter, SolutionSortOptions>>()
              .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src));

            // Sort is mapped from the source object itself, which uses the
            // SolutionPageAndSortDTO-to-Sort map above.
            CreateMap<SolutionPageAndSortDTO, AdvancedRootFilter<SolutionFilter, SolutionSortOptions>>()
              .ForMember(dest => dest.Sorts, opt => opt.Ignore())
              .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
              .ForMember(dest => dest.Filter, opt => opt.Ignore())
              .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());

            // Nesting, query operator and negation are never set from a DTO, so every mapped
            // filter keeps their default values.
            CreateMap<SolutionPageAndSortDTO, AdvancedFilter<SolutionFilter>>()
              .ForMember(dest => dest.NestedFilters, opt => opt.Ignore())
              .ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
              .ForMember(dest => dest.NegateAll, opt => opt.Ignore());

            // Start of methods for UpdateSolutionDTO 
            CreateMap<UpdateSolutionDTO, UpdateSolution>()
              .ForMember(dst => dst.Id, opt => opt.Ignore())
              .ForMember(dst => dst.Iid, opt => opt.Ignore())
              .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
              .ForMember(dst => dst.Description, opt => opt.MapFrom(src => src.Description))
              .ForMember(dst => dst.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder));


        }


        /// <summary>
        /// Maps each DTO option to the domain option of the same name. Any value without a case,
        /// such as an integer cast to the enum (for example 999), falls back to Id instead of
        /// throwing, so sorting always has a valid field.
        /// </summary>
        private static SolutionSortOptions MapSolutionSortOptions(SolutionSortOptionsDTO value)
        {
            return value switch
            {
                SolutionSortOptionsDTO.Iid => SolutionSortOptions.Iid,
                SolutionSortOptionsDTO.Id => SolutionSortOptions.Id,
                SolutionSortOptionsDTO.Name => SolutionSortOptions.Name,
                SolutionSortOptionsDTO.Description => SolutionSortOptions.Description,
                SolutionSortOptionsDTO.DisplayOrder => SolutionSortOptions.DisplayOrder,
                SolutionSortOptionsDTO.CreatedBy => SolutionSortOptions.CreatedBy,
                SolutionSortOptionsDTO.CreatedByUserIid => SolutionSortOptions.CreatedByUserIid,
                SolutionSortOptionsDTO.CreatedDate => SolutionSortOptions.CreatedDate,
                SolutionSortOptionsDTO.ModifiedBy => SolutionSortOptions.ModifiedBy,
                SolutionSortOptionsDTO.ModifiedByUserIid => SolutionSortOptions.ModifiedByUserIid,
                SolutionSortOptionsDTO.ModifiedDate => SolutionSortOptions.ModifiedDate,
                _ => SolutionSortOptions.Id
            };
        }
    }
}
