/*
 * Converts the issue-task sort settings sent to the API into a domain Sort<IssueTaskSortOptions>.
 * Two request types, the page-and-sort DTO and the advanced filter DTO, are handled. Each reads
 * its SortDirection and SortField and passes them through the same two enum translators, so equal
 * inputs give equal sorts. The translators are switch expressions with no shared state, and each
 * returns a default instead of throwing when it meets a value it has no arm for.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Extensions;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.Models.Tasks;

namespace Obverel.ApiV2.Site.Mappers;

public partial class IssueTaskDTOMappingProfile : Profile
{
    /// <summary>
    /// Builds the sort for a page-and-sort request from just two of its properties, SortDirection
    /// and SortField, so the overload for the advanced filter request gives the same Sort for the
    /// same values.
    /// </summary>
    static Sort<IssueTaskSortOptions> MapIssueTaskSort(IssueTaskPageAndSortDTO source)
    {
        // Direction and field are translated separately, so a direction with no arm falls back to
        // Ascending without changing which field is used, and the reverse also holds.
        return new Sort<IssueTaskSortOptions>
        {
            Direction = MapIssueTaskSortDirection(source.SortDirection),
            Field = MapIssueTaskSortOptions(source.SortField)
        };
    }
    /// <summary>
    /// Builds the sort in the same way as the page-and-sort overload. A change to how the Sort is
    /// assembled has to be made in both overloads to keep the two request types consistent.
    /// </summary>
    static Sort<IssueTaskSortOptions> MapIssueTaskSort(AdvancedIssueTaskFilterDTO source)
    {
        return new Sort<IssueTaskSortOptions>
        {
            Direction = MapIssueTaskSortDirection(source.SortDirection),
            Field = MapIssueTaskSortOptions(source.SortField)
        };
    }
    /// <summary>
    /// Asc and Desc map to their domain counterparts. Any other value, such as an out-of-range
    /// integer cast to SortDirectionDTO, takes the discard arm and becomes Ascending, so a bad
    /// direction never raises an exception here.
    /// </summary>
    static SortDirection MapIssueTaskSortDirection(SortDirectionDTO source) => source switch
    {
        SortDirectionDTO.Asc => SortDirection.Ascending,
        SortDirectionDTO.Desc => SortDirection.Descending,
        _ => SortDirection.Ascending,
    };
    /// <summary>
    /// Each DTO sort field maps to the domain field of the same name, one arm per member. A value
    /// with no arm falls back to Iid without any error. For example, an undefined value 999, or a
    /// DTO member added later without a matching arm, sorts by Iid. Whenever both enums gain a
    /// member, a new arm is needed here to keep that field sortable.
    /// </summary>
    static IssueTaskSortOptions MapIssueTaskSortOptions(IssueTaskSortOptionsDTO value) => value switch
    {
        IssueTaskSortOptionsDTO.Iid => IssueTaskSortOptions.Iid,
        IssueTaskSortOptionsDTO.IssueNumber => IssueTaskSortOptions.IssueNumber,
        IssueTaskSortOptionsDTO.AssignedByUserId => IssueTaskSortOptions.AssignedByUserId,
        IssueTaskSortOptionsDTO.AssignedByUserIid => IssueTaskSortOptions.AssignedByUserIid,
        IssueTaskSortOptionsDTO.AssignedByUserName => IssueTaskSortOptions.AssignedByUserName,
        IssueTaskSortOptionsDTO.AssignedToUserId => IssueTaskSortOptions.AssignedToUserId,
        IssueTaskSortOptionsDTO.AssignedToUserIid => IssueTaskSortOptions.AssignedToUserIid,
        IssueTaskSortOptionsDTO.AssignedToUserName => IssueTaskSortOptions.AssignedToUserName,
        IssueTaskSortOptionsDTO.AssignedDate => IssueTaskSortOptions.AssignedDate,
        IssueTaskSortOptionsDTO.CompletedByUserId => IssueTaskSortOptions.CompletedByUserId,
        IssueTaskSortOptionsDTO.CompletedByUserIid => IssueTaskSortOptions.CompletedByUserIid,
        IssueTaskSortOptionsDTO.CompletedByUserName => IssueTaskSortOptions.CompletedByUserName,
        IssueTaskSortOptionsDTO.CompletedDate => IssueTaskSortOptions.CompletedDate,
        IssueTaskSortOptionsDTO.Text => IssueTaskSortOptions.Text,
        IssueTaskSortOptionsDTO.Note => IssueTaskSortOptions.Note,
        IssueTaskSortOptionsDTO.DueDate => IssueTaskSortOptions.DueDate,
        IssueTaskSortOptionsDTO.DisplayOrder => IssueTaskSortOptions.DisplayOrder,
        IssueTaskSortOptionsDTO.DependencyOrder => IssueTaskSortOptions.DependencyOrder,
        IssueTaskSortOptionsDTO.TimeNoteIid => IssueTaskSortOptions.TimeNoteIid,
        IssueTaskSortOptionsDTO.TaskType => IssueTaskSortOptions.TaskType,
        IssueTaskSortOptionsDTO.Response => IssueTaskSortOptions.Response,
        IssueTaskSortOptionsDTO.CancelOnYes => IssueTaskSortOptions.CancelOnYes,
        IssueTaskSortOptionsDTO.CancelOnNo => IssueTaskSortOptions.CancelOnNo,
        IssueTaskSortOptionsDTO.CancelOnNA => IssueTaskSortOptions.CancelOnNA,
        IssueTaskSortOptionsDTO.TaskGroupOnYesIid => IssueTaskSortOptions.TaskGroupOnYesIid,
        IssueTaskSortOptionsDTO.TaskGroupOnYesName => IssueTaskSortOptions.TaskGroupOnYesName,
        IssueTaskSortOptionsDTO.TaskGroupOnNoIid => IssueTaskSortOptions.TaskGroupOnNoIid,
        IssueTaskSortOptionsDTO.TaskGroupOnNoName => IssueTaskSortOptions.TaskGroupOnNoName,
        IssueTaskSortOptionsDTO.TaskGroupOnNAIid => IssueTaskSortOptions.TaskGroupOnNAIid,
        IssueTaskSortOptionsDTO.TaskGroupOnNAName => IssueTaskSortOptions.TaskGroupOnNAName,
        IssueTaskSortOptionsDTO.CloseOnYes => IssueTaskSortOptions.CloseOnYes,
        IssueTaskSortOptionsDTO.CloseOnNo => IssueTaskSortOptions.CloseOnNo,
        IssueTaskSortOptionsDTO.CloseOnNA => IssueTaskSortOptions.CloseOnNA,
        IssueTaskSortOptionsDTO.SubStatusOnYesIid => IssueTaskSortOptions.SubStatusOnYesIid,
        IssueTaskSortOptionsDTO.SubStatusOnYesName => IssueTaskSortOptions.SubStatusOnYesName,
        IssueTaskSortOptionsDTO.SubStatusOnNoIid => IssueTaskSortOptions.SubStatusOnNoIid,
        IssueTaskSortOptionsDTO.SubStatusOnNoName => IssueTaskSortOptions.SubStatusOnNoName,
        IssueTaskSortOptionsDTO.SubStatusOnNAIid => IssueTaskSortOptions.SubStatusOnNAIid,
        IssueTaskSortOptionsDTO.SubStatusOnNAName => IssueTaskSortOptions.SubStatusOnNAName,
        _ => IssueTaskSortOptions.Iid,
    };
}
