/*
 * AutoMapper profile that converts task API DTOs into domain task, sort and filter types, and
 * converts tasks back to DTOs. The paging-and-sort DTO first becomes a Sort and a FilterBase. Both
 * TaskFilter maps then include that FilterBase map, so they share its paging and sort handling.
 * Sort fields are converted by MapSortOptions.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Tasks;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Tasks;
using AutoMapper;
namespace Obverel.ApiV2.Site.Mappers;

public class TaskDTOMappingProfile : Profile
{
    public TaskDTOMappingProfile()
    {

        // ReverseMap makes this map work both ways, so ViewTask and TaskDTO convert into each
        // other by matching member names.
        CreateMap<Obverel.Domain.Models.Tasks.ViewTask, TaskDTO>().ReverseMap();

        CreateMap<Obverel.ApiV2.Site.Models.DTO.Tasks.TaskPageAndSortDTO, Domain.Models.Filters.Sort<TaskSortOptions>>()
            .ForMember(dest => dest.Field, opt => opt.MapFrom(src => (src.SortField)))
            .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => (src.SortDirection)));

        // Sort is mapped from the whole source object, which reuses the Sort map above. Sorts and
        // ReturnAll are ignored, so they keep the destination's default values.
        CreateMap<Obverel.ApiV2.Site.Models.DTO.Tasks.TaskPageAndSortDTO, Domain.Models.Filters.FilterBase<TaskSortOptions>>()
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
            .ForMember(src => src.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(src => src.PageSize, opt => opt.MapFrom(src => src.PageSize))
            .ForMember(src => src.ReturnAll, opt => opt.Ignore());

        CreateMap<TaskSortOptionsDTO, TaskSortOptions>().ConvertUsing(value => MapSortOptions(value));

        // IncludeBase brings in the paging and sort settings from the FilterBase map. Every
        // criteria member is ignored, so a plain page-and-sort request gives a TaskFilter that
        // sets no field criteria.
        CreateMap<Obverel.ApiV2.Site.Models.DTO.Tasks.TaskPageAndSortDTO, Domain.Models.Tasks.TaskFilter>()
            .IncludeBase<TaskPageAndSortDTO, Domain.Models.Filters.FilterBase<TaskSortOptions>>()
            .ForMember(dest => dest.Id, opt => opt.Ignore())
            .ForMember(dest => dest.Iid, opt => opt.Ignore())
            .ForMember(dest => dest.Name, opt => opt.Ignore())
            .ForMember(dest => dest.Type, opt => opt.Ignore())
            .ForMember(dest => dest.DisplayOrder, opt => opt.Ignore())
            .ForMember(dest => dest.IsActive, opt => opt.Ignore())
            .ForMember(dest => dest.CreatedBy, opt => opt.Ignore())
            .ForMember(dest => dest.CreatedByUserIid, opt => opt.Ignore())
            .ForMember(dest => dest.CreatedDate, opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedBy, opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedByUserIid, opt => opt.Ignore())
            .ForMember(dest => dest.ModifiedDate, opt => opt.Ignore());

        // Id is filled from the DTO's Iid criteria, read as IntCriteriaDTO. The other TaskFilter
        // members map by matching names.
        CreateMap<TaskFilterDTO, Domain.Models.Tasks.TaskFilter>()
            .IncludeBase<TaskPageAndSortDTO, Domain.Models.Filters.FilterBase<TaskSortOptions>>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom<IntCriteriaDTO>(src => src.Iid));
    }

    /// <summary>
    /// Each DTO value is switched to its domain counterpart, and Iid becomes Id. A value not listed
    /// here, such as an undefined number cast to the enum, falls back to Id instead of throwing.
    /// </summary>
    private TaskSortOptions MapSortOptions(TaskSortOptionsDTO value) => value switch
    {
        TaskSortOptionsDTO.Iid => Domain.Models.Tasks.TaskSortOptions.Id,
        TaskSortOptionsDTO.Name => Domain.Models.Tasks.TaskSortOptions.Name,
        TaskSortOptionsDTO.Type => Domain.Models.Tasks.TaskSortOptions.Type,
        TaskSortOptionsDTO.DisplayOrder => Domain.Models.Tasks.TaskSortOptions.DisplayOrder,
        TaskSortOptionsDTO.IsActive => Domain.Models.Tasks.TaskSortOptions.IsActive,
        TaskSortOptionsDTO.CreatedBy => Domain.Models.Tasks.TaskSortOptions.CreatedBy,
        TaskSortOptionsDTO.CreatedByUserIid => Domain.Models.Tasks.TaskSortOptions.CreatedByUserIid,
        TaskSortOptionsDTO.CreatedDate => Domain.Models.Tasks.TaskSortOptions.CreatedDate,
        TaskSortOptionsDTO.ModifiedBy => Domain.Models.Tasks.TaskSortOptions.ModifiedBy,
        TaskSortOptionsDTO.ModifiedByUserIid => Domain.Models.Tasks.TaskSortOptions.ModifiedByUserIid,
        TaskSortOptionsDTO.ModifiedDate => Domain.Models.Tasks.TaskSortOptions.ModifiedDate,
        _ => Domain.Models.Tasks.TaskSortOptions.Id
    };
}
