/*
 * AutoMapper profile that converts service-level API DTOs into domain commands and query filters,
 * and converts domain views back into DTOs. A page-and-sort DTO or filter DTO becomes a root
 * filter by stacking maps: IncludeBase pulls in the sort and paging settings from the generic base
 * maps, and the nested filter is filled through its own map. The sort field enum is translated by
 * the private switch method instead of by name matching.
 */
using AutoMapper;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.SLA.ServiceLevels;
using Obverel.ApiV2.Site.Models.DTO.ServiceLevels;

namespace Obverel.ApiV2.Site.Mappers
{
    public class ServiceLevelDTOMappingProfile : Profile
    {
        /// <summary>
        /// Each Ignore marks a destination member as deliberately left unmapped, so AutoMapper
        /// configuration validation does not report it and the member keeps its default value.
        /// </summary>
        public ServiceLevelDTOMappingProfile()
        {
            // ViewServiceLevel to ServiceLevelDTO mapping
            CreateMap<Domain.Models.SLA.ServiceLevels.ViewServiceLevel, Models.DTO.ServiceLevels.ServiceLevelDTO>();

            // DTO to create command
            CreateMap<Models.DTO.ServiceLevels.CreateServiceLevelDTO, ServiceLevelBase>();

            // DTO to query commands
            CreateMap<ServiceLevelPageAndSortDTO, Sort<ServiceLevelSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));
            // Every conversion from the DTO sort enum to the domain sort enum goes through the
            // switch below, replacing AutoMapper's default name-based enum matching.
            CreateMap<ServiceLevelSortOptionsDTO, ServiceLevelSortOptions>().ConvertUsing(value => MapServiceLevelSortOptions(value));
            // All criteria members are ignored, so a request that carries only paging and sorting
            // yields a filter with empty criteria plus the settings inherited from the
            // AdvancedFilter base map.
            CreateMap<ServiceLevelPageAndSortDTO, ServiceLevelFilter>()
                .IncludeBase<ServiceLevelPageAndSortDTO, AdvancedFilter<ServiceLevelFilter>>()
                .ForMember(src => src.Iid, opt => opt.Ignore())
                .ForMember(src => src.Id, opt => opt.Ignore())
                .ForMember(src => src.Name, opt => opt.Ignore())
                .ForMember(src => src.CreatedByUserIid, opt => opt.Ignore())
                .ForMember(src => src.CreatedDate, opt => opt.Ignore())
                .ForMember(src => src.ModifiedByUserIid, opt => opt.Ignore())
                .ForMember(src => src.ModifiedDate, opt => opt.Ignore())
                .ForMember(src => src.Comment, opt => opt.Ignore())
                .ForMember(src => src.DisplayOrder, opt => opt.Ignore());
            // The filter DTO reuses the base configuration, but its criteria members are not
            // ignored, so they map by name.
            CreateMap<ServiceLevelFilterDTO, ServiceLevelFilter>().IncludeBase<ServiceLevelPageAndSortDTO, AdvancedFilter<ServiceLevelFilter>>();
            CreateMap<ServiceLevelPageAndSortDTO, ServiceLevelRootFilter>()
                .IncludeBase<ServiceLevelPageAndSortDTO, AdvancedRootFilter<ServiceLevelFilter, ServiceLevelSortOptions>>();
            // Filter is mapped from the source object itself, so the same DTO also fills the
            // nested ServiceLevelFilter through the map above; the page-and-sort-only map instead
            // inherits the ignored Filter.
            CreateMap<ServiceLevelFilterDTO, ServiceLevelRootFilter>()
                .IncludeBase<ServiceLevelPageAndSortDTO, AdvancedRootFilter<ServiceLevelFilter, ServiceLevelSortOptions>>()
                .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src));
            // Sort is built from the whole DTO through the Sort map, which pairs SortField with
            // SortDirection; the Sorts list stays unset.
            CreateMap<ServiceLevelPageAndSortDTO, AdvancedRootFilter<ServiceLevelFilter, ServiceLevelSortOptions>>()
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore())
                .ForMember(dest => dest.Filter, opt => opt.Ignore());
            CreateMap<ServiceLevelPageAndSortDTO, AdvancedFilter<ServiceLevelFilter>>()
                .ForMember(dest => dest.NegateAll, opt => opt.Ignore())
                .ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
                .ForMember(dest => dest.NestedFilters, opt => opt.Ignore());

            // DTO to update command
            CreateMap<UpdateServiceLevelDTO, UpdateServiceLevel>()
                .ForMember(dst => dst.Id, opt => opt.Ignore())
                .ForMember(dst => dst.Iid, opt => opt.Ignore())
                .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dst => dst.DisplayOrder, opt => opt.MapFrom(src => src.DisplayOrder))
                .ForMember(dst => dst.Comment, opt => opt.MapFrom(src => src.Comment));
        }

        private static ServiceLevelSortOptions MapServiceLevelSortOptions(ServiceLevelSortOptionsDTO value)
        {
            // Any unlisted value, including an undefined cast such as
            // (ServiceLevelSortOptionsDTO)99, falls back to Iid rather than throwing.
            return value switch
            {
                ServiceLevelSortOptionsDTO.Iid => ServiceLevelSortOptions.Iid,
                ServiceLevelSortOptionsDTO.Name => ServiceLevelSortOptions.Name,
                ServiceLevelSortOptionsDTO.DisplayOrder => ServiceLevelSortOptions.DisplayOrder,
                ServiceLevelSortOptionsDTO.CreatedByUserIid => ServiceLevelSortOptions.CreatedByUserIid,
                ServiceLevelSortOptionsDTO.CreatedDate => ServiceLevelSortOptions.CreatedDate,
                ServiceLevelSortOptionsDTO.ModifiedByUserIid => ServiceLevelSortOptions.ModifiedByUserIid,
                ServiceLevelSortOptionsDTO.ModifiedDate => ServiceLevelSortOptions.ModifiedDate,
                ServiceLevelSortOptionsDTO.Comment => ServiceLevelSortOptions.Comment,
                _ => ServiceLevelSortOptions.Iid
            };
        }
    }
}
