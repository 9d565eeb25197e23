/*
 * Translates configuration item data between API DTOs and domain models for AutoMapper, covering
 * view, create and update payloads and the query parameters of list requests. A list request's
 * paging and sort DTO becomes a Sort, an AdvancedFilter-based ConfigurationItemFilter and a root
 * filter that wraps both. The filter DTO reuses those maps through IncludeBase, so the ignore
 * rules are declared once on the base maps. Sort field enums pass through a switch that falls back
 * to Iid.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.ConfigurationItems;
using Obverel.Domain.Models.ConfigurationItems;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.ApiV2.Site.Mappers
{
    public class ConfigurationItemDTOMappingProfile : Profile
    {
        public ConfigurationItemDTOMappingProfile()
        {
            CreateMap<ViewConfigurationItem, ConfigurationItemDTO>();
            CreateMap<CreateConfigurationItem, CreateConfigurationItemDTO>();
            CreateMap<CreateConfigurationItemDTO, CreateConfigurationItem>();

            // Builds the single sort from SortField and SortDirection; SortField is converted with
            // the enum map registered just below.
            CreateMap<ConfigurationItemPageAndSortDTO, Sort<ConfigurationItemSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));
            CreateMap<ConfigurationItemSortOptionsDTO, ConfigurationItemSortOptions>()
                .ConvertUsing(value => MapConfigurationItemSortOptions(value));

            // A bare paging and sort DTO carries no field criteria, so every field filter is
            // ignored and left at its default; IncludeBase adds the base map's ignores for
            // NegateAll, QueryOperator and NestedFilters.
            CreateMap<ConfigurationItemPageAndSortDTO, ConfigurationItemFilter>()
                .IncludeBase<ConfigurationItemPageAndSortDTO, AdvancedFilter<ConfigurationItemFilter>>()
                .ForMember(src => src.Id, opt => opt.Ignore())
                .ForMember(src => src.Iid, opt => opt.Ignore())
                .ForMember(src => src.Name, opt => opt.Ignore())
                .ForMember(src => src.Type, opt => opt.Ignore())
                .ForMember(src => src.IsActive, opt => opt.Ignore())
                .ForMember(src => src.Description, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedDate, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedByUserId, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedByUserIid, opt => opt.Ignore());
                
            // Field criteria are matched by name from the filter DTO, while the inherited base map
            // supplies the ignored AdvancedFilter members.
            CreateMap<ConfigurationItemFilterDTO, ConfigurationItemFilter>()
                .IncludeBase<ConfigurationItemPageAndSortDTO, AdvancedFilter<ConfigurationItemFilter>>();

            CreateMap<ConfigurationItemPageAndSortDTO, ConfigurationItemRootFilter>()
                .IncludeBase<ConfigurationItemPageAndSortDTO, AdvancedRootFilter<ConfigurationItemFilter, ConfigurationItemSortOptions>>();
            // Filter is mapped from the whole source, which runs the filter DTO to
            // ConfigurationItemFilter map, so one request object supplies both the sort and the
            // field criteria.
            CreateMap<ConfigurationItemFilterDTO, ConfigurationItemRootFilter>()
                .IncludeBase<ConfigurationItemPageAndSortDTO, ConfigurationItemRootFilter>()
                .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src));
            // Mapping Sort from the whole source uses the page-and-sort to Sort map; Sorts,
            // ReturnAll and Filter are not set here.
            CreateMap<ConfigurationItemPageAndSortDTO, AdvancedRootFilter<ConfigurationItemFilter, ConfigurationItemSortOptions>>()
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore())
                .ForMember(dest => dest.Filter, opt => opt.Ignore());

            CreateMap<ConfigurationItemPageAndSortDTO, AdvancedFilter<ConfigurationItemFilter>>()
                .ForMember(dest => dest.NegateAll, opt => opt.Ignore())
                .ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
                .ForMember(dest => dest.NestedFilters, opt => opt.Ignore());

            // Id is ignored, so the mapper never copies an Id from the request body into the
            // update model.
            CreateMap<UpdateConfigurationItemDTO, UpdateConfigurationItem>()
                .ForMember(dst => dst.Id, opt => opt.Ignore())
                .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dst => dst.Type, opt => opt.MapFrom(src => src.Type))
                .ForMember(dst => dst.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(dst => dst.IsActive, opt => opt.MapFrom(src => src.IsActive));
        }

        /// <summary>
        /// Any enum value without an arm, such as an undefined integer cast to the DTO enum, falls
        /// back to sorting by Iid instead of throwing.
        /// </summary>
        private static ConfigurationItemSortOptions MapConfigurationItemSortOptions(ConfigurationItemSortOptionsDTO value)
        {
            return value switch
            {
                ConfigurationItemSortOptionsDTO.Iid => ConfigurationItemSortOptions.Iid,
                ConfigurationItemSortOptionsDTO.Name => ConfigurationItemSortOptions.Name,
                ConfigurationItemSortOptionsDTO.Type => ConfigurationItemSortOptions.Type,
                ConfigurationItemSortOptionsDTO.Description => ConfigurationItemSortOptions.Description,
                ConfigurationItemSortOptionsDTO.IsActive => ConfigurationItemSortOptions.IsActive,
                _ => ConfigurationItemSortOptions.Iid
            };
        }
    }
}
