/*
 * Registers the AutoMapper maps that carry issue-task data between the API's DTOs and the domain
 * models. Task views become output DTOs, create requests become domain create commands, and
 * filter, paging and sort DTOs become domain filter objects. The root-filter maps take their Sort
 * value from MapIssueTaskSort, which receives the whole source DTO. The advanced filter map
 * inherits the settings of a base map declared after it. AutoMapper resolves included maps when
 * the whole configuration is built, so the order of CreateMap calls here does not matter.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Extensions;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.Tasks;
using DTO = Obverel.ApiV2.Site.Models.DTO;

namespace Obverel.ApiV2.Site.Mappers
{
    public partial class IssueTaskDTOMappingProfile : Profile
    {
        /// <summary>
        /// Only registers map rules; AutoMapper reads them when this profile is added to a mapper
        /// configuration.
        /// </summary>
        public IssueTaskDTOMappingProfile()
        {
            // The domain Iid becomes the DTO's Id, and DueDate goes through ToNullableDateOnly;
            // other members are matched by name.
            CreateMap<ViewIssueTask, IssueTaskDTO>()
                .ForMember(dest => dest.DueDate, o => o.MapFrom(src => src.DueDate.ToNullableDateOnly()))
                .ForMember(dest => dest.Id, o => o.MapFrom(src => src.Iid));

            // Only CreateTaskResponse.Cancel becomes domain Cancel; any other request value,
            // whatever it is, becomes domain None, so a client cannot create a task with another
            // response.
            CreateMap<CreateIssueTaskDTO, CreateIssueTask>()
                .ForMember(dest => dest.DueDate, o => o.MapFrom(src => src.DueDate.ToNullableDateTime()))
                .ForMember(dest => dest.Response, o => o.MapFrom(src => src.Response == CreateTaskResponse.Cancel
                    ? Obverel.Domain.Models.Tasks.TaskResponse.Cancel
                    : Obverel.Domain.Models.Tasks.TaskResponse.None));

            // The API and domain enums share the name TaskType but live in different namespaces,
            // so each criteria pair needs its own map.
            CreateMap<EnumCriteriaDTO<Models.DTO.Issues.Tasks.TaskType>, EnumFilter<Obverel.Domain.Models.Tasks.TaskType>>();
            CreateMap<EnumCriteriaDTO<Models.DTO.Issues.Tasks.TaskResponse>, EnumFilter<Obverel.Domain.Models.Tasks.TaskResponse>>();
            // Each ForMember here copies a member to the same-named member, which matches
            // AutoMapper's name convention. Where a source and destination type differ, AutoMapper
            // looks for another registered map, such as the enum criteria maps above.
            CreateMap<IssueTasksFilterDTO, IssueTaskFilter>()
                .ForMember(d => d.Iid, o => o.MapFrom(src => src.Iid))
                .ForMember(d => d.IssueNumber, o => o.MapFrom(src => src.IssueNumber))
                .ForMember(d => d.PredefinedTaskIid, o => o.MapFrom(src => src.PredefinedTaskIid))
            .ForMember(d => d.AssignedByUser, o => o.MapFrom(src => src.AssignedByUser))
            .ForMember(d => d.AssignedToUser, o => o.MapFrom(src => src.AssignedToUser))
            .ForMember(d => d.AssignedDate, o => o.MapFrom(src => src.AssignedDate))
            .ForMember(d => d.CompletedByUser, o => o.MapFrom(src => src.CompletedByUser))
            .ForMember(d => d.CompletedDate, o => o.MapFrom(src => src.CompletedDate))
            .ForMember(d => d.Text, o => o.MapFrom(src => src.Text))
            .ForMember(d => d.Note, o => o.MapFrom(src => src.Note))
            .ForMember(d => d.DueDate, o => o.MapFrom(src => src.DueDate))
            .ForMember(d => d.DisplayOrder, o => o.MapFrom(src => src.DisplayOrder))
            .ForMember(d => d.DependencyOrder, o => o.MapFrom(src => src.DependencyOrder))
            .ForMember(d => d.TimeNoteIid, o => o.MapFrom(src => src.TimeNoteIid))
            .ForMember(d => d.TimeNoteText, o => o.MapFrom(src => src.TimeNoteText))
            .ForMember(d => d.TaskType, o => o.MapFrom(src => src.TaskType))
            .ForMember(d => d.Response, o => o.MapFrom(src => src.Response))
            .ForMember(d => d.CancelOnYes, o => o.MapFrom(src => src.CancelOnYes))
            .ForMember(d => d.CancelOnNo, o => o.MapFrom(src => src.CancelOnNo))
            .ForMember(d => d.CancelOnNA, o => o.MapFrom(src => src.CancelOnNA))
            .ForMember(d => d.TaskGroupOnYes, o => o.MapFrom(src => src.TaskGroupOnYes))
            .ForMember(d => d.TaskGroupOnNo, o => o.MapFrom(src => src.TaskGroupOnNo))
            .ForMember(d => d.TaskGroupOnNA, o => o.MapFrom(src => src.TaskGroupOnNA))
            .ForMember(d => d.CloseOnYes, o => o.MapFrom(src => src.CloseOnYes))
            .ForMember(d => d.CloseOnNo, o => o.MapFrom(src => src.CloseOnNo))
            .ForMember(d => d.CloseOnNA, o => o.MapFrom(src => src.CloseOnNA))
            .ForMember(d => d.SubStatusOnYes, o => o.MapFrom(src => src.SubStatusOnYes))
            .ForMember(d => d.SubStatusOnNo, o => o.MapFrom(src => src.SubStatusOnNo))
            .ForMember(d => d.SubStatusOnNA, o => o.MapFrom(src => src.SubStatusOnNA));

            // The DTO's SortField becomes Field and SortDirection becomes Direction.
            CreateMap<IssueTaskPageAndSortDTO, Sort<IssueTaskSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // Sorts and ReturnAll are ignored, so they keep the destination's defaults. Sort is
            // built by MapIssueTaskSort from the whole DTO, and the page number and page size are
            // copied as given.
            CreateMap<IssueTaskPageAndSortDTO, FilterBase<IssueTaskSortOptions>>()
                .ForMember(src => src.Sorts, opt => opt.Ignore())
                .ForMember(src => src.Sort, opt => opt.MapFrom(src => MapIssueTaskSort(src)))
                .ForMember(src => src.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
                .ForMember(src => src.PageSize, opt => opt.MapFrom(src => src.PageSize))
                .ForMember(src => src.ReturnAll, opt => opt.Ignore());

            // Sorts and ReturnAll are ignored, and Sort comes from MapIssueTaskSort. Filter is
            // copied and converted through a registered map when its types differ.
            CreateMap<IssueTaskPageAndSortDTO, IssueTaskRootFilter>()
                .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src.Filter))
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => MapIssueTaskSort(src)))
                .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
                .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.PageSize))
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());

            // IncludeBase pulls in the advanced-root-filter map's settings, including its ignored
            // ReturnAll. The ForMember calls that follow repeat or override those settings for
            // this pair.
            CreateMap<AdvancedIssueTaskFilterDTO, IssueTaskRootFilter>()
                .IncludeBase<IssueTaskPageAndSortDTO, AdvancedRootFilter<IssueTaskFilter, IssueTaskSortOptions>>()
                .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src.Filter))
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => MapIssueTaskSort(src)))
                .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
                .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.PageSize));

            // Serves as the base configuration included by the advanced filter map; without it,
            // that IncludeBase would fail when the configuration is built.
            CreateMap<IssueTaskPageAndSortDTO, AdvancedRootFilter<IssueTaskFilter, IssueTaskSortOptions>>()
                .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src.Filter))
                .ForMember(src => src.Sorts, opt => opt.Ignore())
                .ForMember(src => src.Sort, opt => opt.MapFrom(src => MapIssueTaskSort(src)))
                .ForMember(src => src.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
                .ForMember(src => src.PageSize, opt => opt.MapFrom(src => src.PageSize))
                .ForMember(src => src.ReturnAll, opt => opt.Ignore());

            // Copies only Iid and Name from the task-group criteria into the reference filter DTO.
            CreateMap<TaskGroupEntityCriteriaDTO, DTO.ReferenceEntityIntIdFilterDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name));
        }
    }
}
