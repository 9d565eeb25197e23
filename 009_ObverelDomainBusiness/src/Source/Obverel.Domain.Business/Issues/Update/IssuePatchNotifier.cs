/*
 * Turns the set of fields a patch changed, plus whether a note was added, into legacy notification
 * events. It then sends one request per event through the repository, awaiting each in list order.
 * The local function reads the method's parameters directly, and an empty event list returns
 * before anything is sent.
 */
namespace Obverel.Domain.Business.Issues.Update;

using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;

public class IssuePatchNotifier (
  IIssueNotificationRepository _issueNotificationRepository) : IIssuePatchNotifier
{
  public async Task SendNotifications (int issueNumber, int? noteId, List<PatchIssueFieldPaths> modifiedFields, IUserIds initiatingUser, CancellationToken cancellationToken)
  {
    var fields = GetLegacyNotificationEvents();
    if (!fields.Any())
      return;

    var requests = fields.Select(emailEvent => new LegacyIssueNotificationRequest
    {
      IssueNumber = issueNumber,
      InitiatingUserId = initiatingUser.Id,
      Event = emailEvent,
      NoteId = noteId
    });

    foreach (var request in requests) await _issueNotificationRepository.SendLegacyNotification(request, cancellationToken);
    return;

    List<LegacyIssueNotificationEvent> GetLegacyNotificationEvents ()
    {
      var function = new List<LegacyIssueNotificationEvent>();

      // Despite the name, this looks only for the Status path.
      var isOpenedOrClosedDateModified = modifiedFields.Any(f => f == PatchIssueFieldPaths.Status);
      var isAssignedToModified = modifiedFields.Any(f => f == PatchIssueFieldPaths.AssignedTo);
      var isNoteAdded = noteId.HasValue;

      // A note on its own gives NewNote; when status or assignment also changed, the note is
      // folded into the combined events instead.
      if (isNoteAdded && !isOpenedOrClosedDateModified && !isAssignedToModified)
        function.Add(LegacyIssueNotificationEvent.NewNote);

      // For example, a status change with a note adds Status and StatusAndNoteAdded. A status
      // change plus an assignment change without a note adds Status, StatusOnly, Assignment and
      // AssignmentOnly, so four requests are sent.
      if (isOpenedOrClosedDateModified)
      {
        function.Add(LegacyIssueNotificationEvent.Status);
        function.Add(isNoteAdded
          ? LegacyIssueNotificationEvent.StatusAndNoteAdded
          : LegacyIssueNotificationEvent.StatusOnly);
      }

      if (isAssignedToModified)
      {
        function.Add(LegacyIssueNotificationEvent.Assignment);
        function.Add(isNoteAdded
          ? LegacyIssueNotificationEvent.AssignmentAndNoteAdded
          : LegacyIssueNotificationEvent.AssignmentOnly);
      }

      return function;
    }
  }
}
