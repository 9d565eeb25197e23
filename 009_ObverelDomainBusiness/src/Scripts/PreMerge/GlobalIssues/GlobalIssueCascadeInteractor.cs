/*
 * Cascades a change made on a global issue down to each of its child issues, then records the side
 * effects on every child. CascadeOnChange checks the feature claim and takes a search snapshot of
 * the children. It then has the repository apply the update, optionally adds notes and closes
 * children, writes next-action and substatus history, reruns SLA processing, sends legacy
 * notifications and saves audit history. The per-child responses from UpdateChildIssues carry old
 * and new values, and the later steps compare those pairs to decide what changed. Any exception
 * inside the sequence is logged and returned as a Failure response, not rethrown.
 */
using System.Diagnostics.CodeAnalysis;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Create.Wrappers.Interfaces;
using Obverel.Domain.Business.Issues.GlobalIssues.Interfaces;
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.ServiceLevels.Interfaces;
using Obverel.Domain.Business.Issues.ServiceLevels.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Infrastructure;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.GlobalIssues.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.GlobalIssues;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using Obverel.Domain.Models.Notes;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.GlobalIssues;

/// <summary>
/// Dependencies come in through the primary constructor and are used only by CascadeOnChange and
/// its private helpers.
/// </summary>
public class GlobalIssueCascadeInteractor(
    ILogger<GlobalIssueCascadeInteractor> logger,
    IIssueRepository issueRepository,
    IGlobalIssuesRepository globalIssuesRepository,
    INoteRepository noteRepository,
    IApplicationParameterInteractor parameterInteractor,
    IClaimsAuthorizer claimsAuthorizer,
    IIssueNextActionHistoryRepository issueNextActionHistoryRepository,
    IIssueSubstatusHistoryRepository substatusHistoryRepository,
    IUserIdsFactory userIdsFactory,
    ILabelTranslator labelTranslator,
    IIssueSlaInteractor issueSlaInteractor,
    IIssueNotificationRepository issueNotificationRepository,
    ISaveIssueHistoryWrapper issueHistoryWrapper,
    IIssueSearchInteractor issueSearchInteractor)
    : IGlobalIssueCascadeInteractor
{
    [SuppressMessage("Major Code Smell", "S3776:Cognitive Complexity of methods should not be too high",
        Justification = "Needs refactoring to reduce complexity.")]
    public async Task<ServiceLayerResponse> CascadeOnChange(
        GlobalIssueCascadeRequest request,
        IUserIds initiatingUser)
    {
        // Authorization is checked before any repository access. When the claim's features are
        // disabled, the caller gets an Unauthorized info response rather than an error.
        if (!await claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim
                .Issue_GlobalCascade_OnChange))
        {
            return new ServiceLayerResponse().AddInfo<Unauthorized>("Global Issues are not enabled.");
        }

        // This call sits outside the try block, so an exception here is not caught by the handler
        // below. It must run before TranslateLabels builds the note and audit text.
        await labelTranslator.SetupTranslations();
        try
        {
            // The child numbers and the snapshot are read before UpdateChildIssues, so the audit
            // can later be given each child's state as it was before the change. With no children,
            // the snapshot is an empty dictionary.
            var issueNumbers = (await globalIssuesRepository.GetChildIssueNumbers(request.GlobalIssueNumber)).ToList();
            var childIssuesBeforeUpdate = await GetChildIssuesForAudit(issueNumbers, initiatingUser);
            // Each response holds a child's old and new assignee, next actioner, issue type,
            // substatus and priority. Every history, notification and audit step below compares
            // these pairs.
            var updatedIssues =
                (await globalIssuesRepository.UpdateChildIssues(request, initiatingUser.Id)).ToList();

            if (ShouldCreateNote(request))
            {
                var isRichTextEnabled =
                    parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                        Globals.ApplicationParameter.IsRichTextEnabled);
                // Child numbers are read again here, after the update, and each child gets a
                // cloned note with its own IssueNumber. For global issue 42 and note text "Fixed",
                // the text becomes "From Global {custom.issue.label} 42: Fixed" before
                // TranslateLabels processes the braced label.
                var notes = (await globalIssuesRepository.GetChildIssueNumbers(request.GlobalIssueNumber))
                    .ToList()
                    .Select(issueNumber =>
                    {
                        var note = request.Note!.Value.Clone();
                        note.IssueNumber = issueNumber;
                        note.NoteText =
                            labelTranslator.TranslateLabels(
                                $"From Global {{custom.issue.label}} {request.GlobalIssueNumber}: {request.Note.Value.NoteText}");
                        return note;
                    })
                    .ToList();
                // The rich-text application parameter is passed to CreateMany along with the
                // notes.
                await noteRepository.CreateMany(notes, initiatingUser.Id, isRichTextEnabled);
            }

            // ShouldClose is optional, and Or(false) treats an absent value as not closing.
            // Closing runs after the field update and the notes.
            if (request.ShouldClose.Or(false))
            {
                await globalIssuesRepository.CloseChildIssues(request.GlobalIssueNumber, initiatingUser.Id);
            }

            // Only children whose next actioner changed get a next-action history row. A next
            // actioner cleared to null becomes 0, which saves an empty AssignedToId instead of
            // creating a user id.
            var issuesToCreateNextActionFor = updatedIssues.Where(i =>
                i.OldNextActionedToIid != i.NewNextActionedToIid).ToList().Select(childIssue =>
                new
                {
                    childIssue,
                    newNextActionedToIid = childIssue.NewNextActionedToIid ?? 0
                }).ToList();

            foreach (var nextActionHistory in issuesToCreateNextActionFor.Select(issue =>
                         new CreateNextActionHistory
                         {
                             IssueIid = issue.childIssue.ChildIssueNumber,
                             AssignedDate = issue.childIssue.NextActionByDate,
                             AssignedToId = issue.newNextActionedToIid == 0
                                 ? string.Empty
                                 : userIdsFactory.Create(issue.newNextActionedToIid).Id,
                             AssignedById = initiatingUser.Id
                         }))
            {
                await issueNextActionHistoryRepository.SaveNextActionHistory(nextActionHistory, initiatingUser.Id);
            }

            // A substatus history row is written only for children whose substatus changed. A null
            // new substatus is saved as 0, and the start date uses local time from DateTime.Now.
            foreach (var issuesToIncludeInSubstatusHistory in updatedIssues.Where(i =>
                         i.OldSubstatusId != i.NewSubstatusId).ToList().Select(childIssue =>
                     new SubstatusHistory
                     {
                         IssueIid = childIssue.ChildIssueNumber,
                         SubstatusIid = childIssue.NewSubstatusId ?? 0,
                         ModifiedById = initiatingUser.Id,
                         ModifiedStartDate = DateTime.Now
                     }))
            {
                await substatusHistoryRepository.SaveSubstatusHistory(issuesToIncludeInSubstatusHistory,
                    initiatingUser.Id);
            }

            // SLA processing re-reads every child of the global issue, not only the ones in
            // updatedIssues, and runs in Editing mode. A child with no assignee passes a null
            // Assignee.
            var childIssues = await globalIssuesRepository.GetChildIssues(request.GlobalIssueNumber);
            foreach (var issue in childIssues)
            {
                await issueSlaInteractor.ProcessIssueSla(issue.IssueIid, new ProcessIssueSlaRequest
                {
                    IssueIid = issue.IssueIid,
                    Assignee = issue.AssignedToIid != null ? userIdsFactory.Create(issue.AssignedToIid.Value) : null,
                    Submitter = userIdsFactory.Create(issue.SubmittedByIid),
                    IsFirstCallResolution = issue.IsFirstCallResolution,
                    SeverityIid = issue.SeverityIid,
                    Mode = IssueMode.Editing
                });
            }

            // ShouldCreateNote is evaluated again rather than stored. The request is not changed
            // in between, so it gives the same answer as the note step above.
            await SendNotificationsToChildIssues(updatedIssues, ShouldCreateNote(request), request.ShouldClose.Or(false),
                initiatingUser);

            foreach (var updatedIssue in updatedIssues)
            {
                // When the snapshot has no entry for a child, for example because the search
                // returned no data, oldIssue stays null and the audit is still attempted.
                childIssuesBeforeUpdate.TryGetValue(updatedIssue.ChildIssueNumber, out var oldIssue);
                await AuditChildIssue(updatedIssue, request, ShouldCreateNote(request), initiatingUser, oldIssue);
            }

            return new ServiceLayerResponse();
        }
        catch (Exception e)
        {
            // Steps that finished before the exception, such as the update, notes or closing, are
            // not undone here. The caller only receives the Failure info.
            logger.LogError(e, "An error occurred cascading a global issue.");
            return new ServiceLayerResponse().AddInfo<Failure>("An error occurred cascading a global issue.");
        }
    }

    /// <summary>
    /// A note is cascaded only when one is present, is not private, and does not start with one of
    /// the skip prefixes checked in NoteContainsSkipText.
    /// </summary>
    private static bool ShouldCreateNote(GlobalIssueCascadeRequest request)
    {
        return request.Note.HasValue &&
               !NoteContainsSkipText(request.Note.Value) &&
               !request.Note.Value.IsPrivate;
    }

    /// <summary>
    /// Children flagged to suppress email notifications are skipped, and each remaining child gets
    /// at most one event. LegacyNotificationSendHold is called after the loop, even when no
    /// notification was sent.
    /// </summary>
    private async Task SendNotificationsToChildIssues(List<GlobalIssueCascadeResponse> updatedIssues,
        bool didAddNotes, bool didCloseIssues,
        IUserIds initiatingUser)
    {
        foreach (var issue in updatedIssues.Where(x => !x.ShouldSuppressEmailNotifications))
        {
            LegacyIssueNotificationEvent notificationEvent = GetEmailEvent(
                issue.OldAssignedToIid != issue.NewAssignedToIid,
                issue.OldNextActionedToIid != issue.NewNextActionedToIid,
                didAddNotes,
                didCloseIssues);

            if (notificationEvent != LegacyIssueNotificationEvent.None)
            {
                await issueNotificationRepository.SendLegacyNotification(
                    new LegacyIssueNotificationRequest
                    {
                        IssueNumber = issue.ChildIssueNumber,
                        Event = notificationEvent,
                        InitiatingUserId = initiatingUser.Id
                    },
                    CancellationToken.None);
            }
        }

        await issueNotificationRepository.LegacyNotificationSendHold(CancellationToken.None);
    }

    /// <summary>
    /// Text that is null never counts as skip text. Otherwise the text is checked with StartsWith
    /// against the two prefixes.
    /// </summary>
    private static bool NoteContainsSkipText(Note noteValue)
    {
        return noteValue.NoteText != null &&
               (noteValue.NoteText.StartsWith("FromLinked") || noteValue.NoteText.StartsWith("Start Clock"));
    }

    /// <summary>
    /// Closing takes precedence over every other change, then a note decides which group of events
    /// applies. For example, a note plus an assignment change alone gives
    /// GlobalNoteAndAssignToOrNextAction, and no note with only a next-action change gives
    /// GlobalNextAction. When nothing applies the result is None, and no notification is sent.
    /// </summary>
    private static LegacyIssueNotificationEvent GetEmailEvent(bool assignmentChanged, bool nextActionChanged,
        bool noteAdded, bool issueClosed)
    {
        if (issueClosed) return LegacyIssueNotificationEvent.GlobalIssueClosed;

        if (noteAdded)
        {
            if (assignmentChanged && nextActionChanged) return LegacyIssueNotificationEvent.GlobalNoteAndAssignToAndNextAction;
            if (assignmentChanged) return LegacyIssueNotificationEvent.GlobalNoteAndAssignToOrNextAction;
            if (nextActionChanged) return LegacyIssueNotificationEvent.GlobalNoteAndNextAction;
            return LegacyIssueNotificationEvent.GlobalNote;
        }

        if (assignmentChanged) return LegacyIssueNotificationEvent.GlobalAssignToOrNextAction;
        if (nextActionChanged) return LegacyIssueNotificationEvent.GlobalNextAction;

        return LegacyIssueNotificationEvent.None;
    }

    /// <summary>
    /// The child numbers are converted into an IntFilter on Iid so that one search returns them
    /// all. The results are keyed by Iid, and ToDictionary would throw on a repeated Iid, which the
    /// caller's catch turns into a Failure.
    /// </summary>
    private async Task<Dictionary<int, ViewIssue>> GetChildIssuesForAudit(
        List<int> childIssueNumbers,
        IUserIds initiatingUser)
    {
        if (childIssueNumbers is not { Count: > 0 })
        {
            return new Dictionary<int, ViewIssue>();
        }

        var request = new AdvancedIssueRootFilter
        {
            Filter = new AdvancedIssueFilter
            {
                Iid = (IntFilter)childIssueNumbers
            }
        };

        var response = await issueSearchInteractor.Search(request, initiatingUser);
        // A null response or null Data gives an empty map, so every audit then runs without an old
        // issue.
        if (response?.Data is null)
        {
            return new Dictionary<int, ViewIssue>();
        }

        return response.Data.ToDictionary(issue => issue.Iid, issue => issue);
    }

    /// <summary>
    /// The audit request carries only the fields whose old and new values differ, with null new
    /// values saved as 0. When a note was cascaded, its translated text uses the same prefix format
    /// as the created notes.
    /// </summary>
    private async Task AuditChildIssue(GlobalIssueCascadeResponse updatedIssue, GlobalIssueCascadeRequest request,
        bool noteAdded,
        IUserIds initiatingUser, ViewIssue? oldIssue)
    {
        var auditFields = new List<AuditField>();
        AuditIssueRequest auditIssueRequest = new();
        if (updatedIssue.OldAssignedToIid != updatedIssue.NewAssignedToIid)
        {
            auditIssueRequest.AssignedToIid = updatedIssue.NewAssignedToIid ?? 0;
            auditFields.Add(AuditField.AssignedTo);
        }

        if (updatedIssue.OldNextActionedToIid != updatedIssue.NewNextActionedToIid)
        {
            auditIssueRequest.NextActionedToIid = updatedIssue.NewNextActionedToIid ?? 0;
            auditFields.Add(AuditField.NextActionedTo);
        }

        if (updatedIssue.OldIssueTypeId != updatedIssue.NewIssueTypeId)
        {
            auditIssueRequest.IssueTypeIid = updatedIssue.NewIssueTypeId ?? 0;
            auditFields.Add(AuditField.IssueType);
        }

        if (updatedIssue.OldSubstatusId != updatedIssue.NewSubstatusId)
        {
            auditIssueRequest.SubstatusIid = updatedIssue.NewSubstatusId ?? 0;
            auditFields.Add(AuditField.Substatus);
        }

        if (updatedIssue.OldPriorityId != updatedIssue.NewPriorityId)
        {
            auditIssueRequest.PriorityIid = updatedIssue.NewPriorityId ?? 0;
            auditFields.Add(AuditField.Priority);
        }

        if (noteAdded)
        {
            if (request.Note.HasValue)
            {
                auditIssueRequest.Note =
                    labelTranslator.TranslateLabels($"From Global {{custom.issue.label}} {request.GlobalIssueNumber}: {request.Note.Value.NoteText}");
                auditFields.Add(AuditField.CustomPreceedingStringWithNote);
            }
        }

        // When no field changed and no note was added, nothing is saved for this child.
        if (auditFields.Count == 0)
        {
            return;
        }

        // The context marks the entry as an issue edit on this child, listing exactly the fields
        // collected above.
        var auditRequestContext = new AuditRequestContext(
            OperationType.IssueEdit,
            auditFields
        )
        {
            IssueIid = updatedIssue.ChildIssueNumber,
            InitiatingUserId = initiatingUser.Id
        };
        await issueHistoryWrapper.SaveAuditHistory(auditRequestContext, auditIssueRequest,
            initiatingUser,
            oldIssue);
    }
}
