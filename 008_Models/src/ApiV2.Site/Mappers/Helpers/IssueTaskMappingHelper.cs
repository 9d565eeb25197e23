/*
 * Translates issue task enums from their API DTO form to the domain form of the same name.
 * Unrecognised values fall back to a fixed default instead of failing.
 */
using Obverel.Domain.Models.Tasks;

namespace Obverel.ApiV2.Site.Mappers.Helpers;

public static class IssueTaskMappingHelper
{
    #region Enums

    public static TaskType? MapTaskType(Models.DTO.Issues.Tasks.TaskType? value)
    {
        // A null input stays null. Any non-null value that is not listed becomes Complete, so an
        // unknown DTO type is treated as a completion task.
        return value switch
        {
            Models.DTO.Issues.Tasks.TaskType.Complete => Domain.Models.Tasks.TaskType.Complete,
            Models.DTO.Issues.Tasks.TaskType.YesNo => Domain.Models.Tasks.TaskType.YesNo,
            null => null,
            _ => Domain.Models.Tasks.TaskType.Complete
        };
    }

    public static TaskResponse MapTaskResponse(Models.DTO.Issues.Tasks.TaskResponse value)
    {
        // Any value not listed maps to None.
        return value switch
        {
            Models.DTO.Issues.Tasks.TaskResponse.None => TaskResponse.None,
            Models.DTO.Issues.Tasks.TaskResponse.Complete => TaskResponse.Complete,
            Models.DTO.Issues.Tasks.TaskResponse.Yes => TaskResponse.Yes,
            Models.DTO.Issues.Tasks.TaskResponse.No => TaskResponse.No,
            Models.DTO.Issues.Tasks.TaskResponse.NotApplicable => TaskResponse.NotApplicable,
            Models.DTO.Issues.Tasks.TaskResponse.Cancel => TaskResponse.Cancel,
            _ => TaskResponse.None
        };
    }

    #endregion
}
