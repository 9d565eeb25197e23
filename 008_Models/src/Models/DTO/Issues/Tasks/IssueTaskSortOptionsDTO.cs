/*
 * Lists 39 members with implicit numbers by position, from Iid at 0 to SubStatusOnNAName at 38.
 */
using System.Reflection.Emit;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Tasks
{
    //note: 'Iid' must appear first (see IssueTaskController.cs note)
    public enum IssueTaskSortOptionsDTO
    {
        /// <summary>
        /// Keeping Iid first makes it value 0, which is also what an unset field of this type
        /// holds. Inserting or reordering a member changes the number of every member below it, so
        /// numbers already stored or sent would then point to other fields.
        /// </summary>
        Iid,
        IssueNumber,
        AssignedByUserId,
        AssignedByUserIid,
        AssignedByUserName,
        AssignedToUserId,
        AssignedToUserIid,
        AssignedToUserName,
        AssignedDate,
        CompletedByUserId,
        CompletedByUserIid,
        CompletedByUserName,
        CompletedDate,
        Text,
        Note,
        DueDate,
        DisplayOrder,
        DependencyOrder,
        TimeNoteIid,
        TaskType,
        Response,
        CancelOnYes,
        CancelOnNo,
        CancelOnNA,
        TaskGroupOnYesIid,
        TaskGroupOnYesName,
        TaskGroupOnNoIid,
        TaskGroupOnNoName,
        TaskGroupOnNAIid,
        TaskGroupOnNAName,
        /// <summary>
        /// Each of the cancel, task group, close and substatus groups lists its Yes, No and NA
        /// members in that order.
        /// </summary>
        CloseOnYes,
        CloseOnNo,
        CloseOnNA,
        SubStatusOnYesIid,
        SubStatusOnYesName,
        SubStatusOnNoIid,
        SubStatusOnNoName,
        SubStatusOnNAIid,
        SubStatusOnNAName
    }
}
