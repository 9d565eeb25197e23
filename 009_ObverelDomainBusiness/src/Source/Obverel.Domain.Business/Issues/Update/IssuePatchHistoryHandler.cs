/*
 * Writes history rows for an issue patch: each public method first checks whether the request's
 * field updates touch its column, returns without saving if not, and otherwise builds a history
 * record from those updates and hands it to its repository. The next-action record combines the
 * assignee, the date and the initiating user. The substatus record stores the new substatus and
 * who made the change.
 */
namespace Obverel.Domain.Business.Issues.Update;

using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Models.Issue.History;
using Obverel.Domain.Models.Issue.Update;

public class IssuePatchHistoryHandler(
  IIssueNextActionHistoryRepository _issueNextActionHistoryRepository,
  IIssueSubstatusHistoryRepository _issueSubstatusHistoryRepository,
  IUserIdsFactory _userIdsFactory) : IIssuePatchHistoryHandler
{
  public async Task AddNextActionHistory (int issueNumber, IList<FieldUpdate> fieldUpdates, IUserIds initiatingUser)
  {
    // Only a NextActionedToIid update creates a row; a NextActionByDate update on its own writes
    // no history.
    if (!IsNextActionPartOfRequest(fieldUpdates)) return;

    var nextActionHistory = new global::Obverel.Domain.Models.Issue.History.IssueNextActionHistory.CreateNextActionHistory
    {
      IssueIid = issueNumber,
      AssignedDate = GetNextActionDateFromRequest(fieldUpdates),
      AssignedToId = GetNextActionedToFromRequest(fieldUpdates),
      AssignedById = initiatingUser.Id
    };

    await _issueNextActionHistoryRepository.SaveNextActionHistory(nextActionHistory, initiatingUser.Id);
  }

  public async Task AddSubstatusHistory (int issueNumber, IList<FieldUpdate> fieldUpdates, bool hasSubstatusRule, IUserIds initiatingUser)
  {
    if (!IsSubstatusPartOfRequest(fieldUpdates)) return;

    var substatusHistory = new global::Obverel.Domain.Models.Issue.History.IssueSubstatusHistory.SubstatusHistory
    {
      IssueIid = issueNumber,
      SubstatusIid = GetSubstatusFromRequest(fieldUpdates),
      ModifiedById = hasSubstatusRule ? "System" : initiatingUser.Id
    };

    await _issueSubstatusHistoryRepository.SaveSubstatusHistory(substatusHistory, initiatingUser.Id);
  }

  private static bool IsNextActionPartOfRequest (IList<FieldUpdate> fieldUpdates)
    => fieldUpdates.Any(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.NextActionedToIid);

  private string? GetNextActionedToFromRequest (IList<FieldUpdate> fieldUpdates)
  {
    var item = fieldUpdates
      .FirstOrDefault(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.NextActionedToIid);

    // A null value means the assignee was cleared, so null is returned without calling the
    // factory.
    if (item?.Value is null) return null;

    // The cast throws if Value holds anything other than a boxed int; a null factory result also
    // gives a null AssignedToId.
    return _userIdsFactory.Create((int)item.Value)?.Id;
  }

  private static DateTime GetNextActionDateFromRequest (IList<FieldUpdate> fieldUpdates)
  {
    var item = fieldUpdates
      .FirstOrDefault(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.NextActionByDate);
    return item?.Value is null ? DateTime.Now : (DateTime)item.Value;
  }

  private static bool IsSubstatusPartOfRequest (IList<FieldUpdate> fieldUpdates)
    => fieldUpdates.Any(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.SubstatusId);

  private static int? GetSubstatusFromRequest (IList<FieldUpdate> fieldUpdates)
    => fieldUpdates.FirstOrDefault(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.SubstatusId)?.Value as int?;
}
