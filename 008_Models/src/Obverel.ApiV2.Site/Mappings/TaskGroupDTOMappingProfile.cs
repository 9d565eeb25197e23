/*
 * Configures AutoMapper to turn task group paging, sorting and filter DTOs into domain filter and
 * sort objects, and to turn domain task group views into response DTOs. The sort maps and the
 * root-filter map sit under the filter maps, which pull in their member settings through
 * IncludeBase. A filter DTO mapped to an AdvancedTaskGroupFilter gets its Sort from the
 * page-and-sort maps and its Filter from the TaskGroupFilterDTO-to-TaskGroupFilter map. Sort field
 * values go through a switch that falls back to Id.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Tasks.TaskGroups;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Tasks.TaskGroups;

namespace Obverel.ApiV2.Site.Mappers
{
    public class TaskGroupDTOMappingProfile : Profile
    {
        public TaskGroupDTOMappingProfile()
        {
            CreateMap<ViewTaskGroup, TaskGroupDTO>();
            
            // SortField goes through the enum converter below on its way to Field, so the sort
            // field arriving here is already a domain value.
            CreateMap<TaskGroupPageAndSortDTO, Sort<TaskGroupSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            CreateMap<TaskGroupSortOptionsDTO, TaskGroupSortOptions>().ConvertUsing(value => MapTaskGroupSortOptions(value));

            // Every criterion member is ignored, so a filter built from paging data alone has no
            // criteria. Declaring the ignores also keeps AutoMapper's configuration validation
            // from reporting these members as unmapped.
            CreateMap<TaskGroupPageAndSortDTO, TaskGroupFilter>()
                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ForMember(dest => dest.Name, opt => opt.Ignore())
                .ForMember(dest => dest.DisplayOrder, opt => opt.Ignore())
                .ForMember(dest => dest.DependencyOrder, opt => opt.Ignore())
                .ForMember(dest => dest.IsActive, opt => opt.Ignore())
                .ForMember(dest => dest.CreatedBy, opt => opt.Ignore())
                .ForMember(dest => dest.CreatedDate, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedBy, opt => opt.Ignore())
                .ForMember(dest => dest.ModifiedDate, opt => opt.Ignore())
                .ForMember(dest => dest.NegateAll, opt => opt.Ignore())
                .ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
                .ForMember(dest => dest.NestedFilters, opt => opt.Ignore());
            
            // Takes the NegateAll, QueryOperator and NestedFilters ignores from the AdvancedFilter
            // base map. Criteria such as Name are copied by matching names.
            CreateMap<TaskGroupFilterDTO, TaskGroupFilter>()
                .IncludeBase<TaskGroupPageAndSortDTO, AdvancedFilter<TaskGroupFilter>>();
                
            CreateMap<TaskGroupPageAndSortDTO, AdvancedTaskGroupFilter>()
                .IncludeBase<TaskGroupPageAndSortDTO, AdvancedRootFilter<TaskGroupFilter, TaskGroupSortOptions>>();
                
            // Filter is mapped from the same source object through the
            // TaskGroupFilterDTO-to-TaskGroupFilter map. Sort comes from the included base maps.
            CreateMap<TaskGroupFilterDTO, AdvancedTaskGroupFilter>()
                .IncludeBase<TaskGroupPageAndSortDTO, AdvancedTaskGroupFilter>()
                .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src));

            // Sort is built from the whole DTO through the Sort map above. Sorts, ReturnAll and
            // Filter are not set here.
            CreateMap<TaskGroupPageAndSortDTO, AdvancedRootFilter<TaskGroupFilter, TaskGroupSortOptions>>()
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore())
                .ForMember(dest => dest.Filter, opt => opt.Ignore());

            CreateMap<TaskGroupPageAndSortDTO, AdvancedFilter<TaskGroupFilter>>()
                .ForMember(dest => dest.NegateAll, opt => opt.Ignore())
                .ForMember(dest => dest.QueryOperator, opt => opt.Ignore())
                .ForMember(dest => dest.NestedFilters, opt => opt.Ignore());
        }

        private static TaskGroupSortOptions MapTaskGroupSortOptions(TaskGroupSortOptionsDTO value)
        {
            // Each DTO value maps to the domain value with the same name. Any other value, such as
            // an undefined number cast to the enum, becomes Id.
            return value switch
            {
                TaskGroupSortOptionsDTO.Name => TaskGroupSortOptions.Name,
                TaskGroupSortOptionsDTO.DisplayOrder => TaskGroupSortOptions.DisplayOrder,
                TaskGroupSortOptionsDTO.DependencyOrder => TaskGroupSortOptions.DependencyOrder,
                TaskGroupSortOptionsDTO.IsActive => TaskGroupSortOptions.IsActive,
                TaskGroupSortOptionsDTO.CreatedBy => TaskGroupSortOptions.CreatedBy,
                TaskGroupSortOptionsDTO.CreatedDate => TaskGroupSortOptions.CreatedDate,
                TaskGroupSortOptionsDTO.ModifiedBy => TaskGroupSortOptions.ModifiedBy,
                TaskGroupSortOptionsDTO.ModifiedDate => TaskGroupSortOptions.ModifiedDate,
                _ => TaskGroupSortOptions.Id
            };
        }
    }
}
