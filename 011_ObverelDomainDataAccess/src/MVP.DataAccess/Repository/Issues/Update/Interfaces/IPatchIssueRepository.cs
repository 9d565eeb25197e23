/*
 * Applies partial updates to an existing issue by its number, each from a list of field updates or
 * changed values; the base, description and task writes also take the initiating user id.
 */
using Obverel.Domain.Models.Issue.Update;

namespace Obverel.Domain.DataAccess.Repository.Issues.Update.Interfaces;

public interface IPatchIssueRepository
{
    Task UpdateBaseIssue(int issueNumber, IList<FieldUpdate> updatesToApply, string initiatingUserId);
    /// <summary>
    /// The description arrives as an array of text chunks whose entries may be null.
    /// </summary>
    Task UpdateDescription(int issueNumber, string?[] noteTextChunks, string initiatingUserId);
    Task UpdateAssets(int issueNumber, IList<FieldUpdate> operations);
    Task UpdateUserDefinedFields(int issueNumber, IList<FieldUpdate> operations);
    Task SaveIssueTasksFromListUdfs(int issueNumber, IList<ChangedListUdf> changedListUdfs, string initiatingUserId);
}
