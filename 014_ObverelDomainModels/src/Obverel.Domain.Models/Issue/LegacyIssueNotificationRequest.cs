/*
 * Carries the data for a notification about an issue event. The static Events table supplies the
 * string code for each event value.
 */
namespace Obverel.Domain.Models.Issue;

/// <summary>
/// The properties are settable data. The Events table is a single static instance shared by every
/// request.
/// </summary>
public class LegacyIssueNotificationRequest
{
    public int IssueNumber { get; set; }
    public string? InitiatingUserId { get; set; }
    /// <summary>
    /// The string code for this value is looked up in Events.
    /// </summary>
    public LegacyIssueNotificationEvent Event { get; set; }
    /// <summary>
    /// Both of these are nullable, so a request can leave either unset.
    /// </summary>
    public int? NoteId { get; set; }
    public int? IssuesTaskId { get; set; }

    /// <summary>
    /// The readonly modifier fixes only the reference: the dictionary itself can still be changed
    /// at run time, and every instance and thread sees the change. The collection initializer calls
    /// Add, so a repeated key would throw during type initialization. An event value with no entry
    /// makes the indexer throw KeyNotFoundException; TryGetValue avoids that. Values need not be
    /// unique: SubstatusChanged and Pseudo_SubstatusWithNote both map to "substatus_note", so a
    /// code cannot be turned back into a single event.
    /// </summary>
    public static readonly IDictionary<LegacyIssueNotificationEvent, string> Events = new Dictionary<LegacyIssueNotificationEvent, string>
    {
        { LegacyIssueNotificationEvent.Submit, "submit" },
        { LegacyIssueNotificationEvent.SubmitAndAssign, "submit_assign" },
        { LegacyIssueNotificationEvent.Assign, "assign" },
        { LegacyIssueNotificationEvent.AssignWithNote, "assign_note" },
        { LegacyIssueNotificationEvent.AddNote, "add_note" },
        { LegacyIssueNotificationEvent.NextAction, "next_action" },
        { LegacyIssueNotificationEvent.NextActionWithNote, "nextaction_note" },
        { LegacyIssueNotificationEvent.NextActionRemoved, "no_next_action" },
        { LegacyIssueNotificationEvent.Reassign, "reassign" },
        { LegacyIssueNotificationEvent.Reopen, "reopen" },
        { LegacyIssueNotificationEvent.Close, "close" },
        { LegacyIssueNotificationEvent.SubmittedOnBehalf, "caller" },
        { LegacyIssueNotificationEvent.EmailIssueWithoutPrivateNotes, "emailissue" },
        { LegacyIssueNotificationEvent.EmailIssueWithPrivateNotes, "emailissueprivate" },
        { LegacyIssueNotificationEvent.SubstatusChanged, "substatus_note" },
        { LegacyIssueNotificationEvent.EscalationForAssignedUsers, "esc_assigned" },
        { LegacyIssueNotificationEvent.Escalation, "esc_general" },
        { LegacyIssueNotificationEvent.EscalationForUnassignedIssues, "esc_unassigned" },
        { LegacyIssueNotificationEvent.CalendarEventAddedAndAssigned, "calevent_add" },
        { LegacyIssueNotificationEvent.CalendarEventAssigned, "calevent_assign" },
        { LegacyIssueNotificationEvent.CalendarEventRemoved, "calevent_delete" },
        { LegacyIssueNotificationEvent.CalendarEventEdited, "calevent_edit" },
        { LegacyIssueNotificationEvent.CalendarEventReminder, "calevent_remind" },
        { LegacyIssueNotificationEvent.CalendarEventReassigned, "calevent_unassign" },
        { LegacyIssueNotificationEvent.TaskAddedNotAvailable, "taskadded" },
        { LegacyIssueNotificationEvent.TaskAddedAvailable, "taskaddedavailable" },
        { LegacyIssueNotificationEvent.TaskAssigned, "taskassigned" },
        { LegacyIssueNotificationEvent.TaskAvailable, "taskavailable" },
        { LegacyIssueNotificationEvent.TaskCompleted, "taskcompleted" },
        { LegacyIssueNotificationEvent.TaskCancelled, "taskcancelled" },
        { LegacyIssueNotificationEvent.Pseudo_SubmitWithNextaction, "submit_na" },
        { LegacyIssueNotificationEvent.Pseudo_AssignOrNextActionWithNote, "assignNA_note" },
        { LegacyIssueNotificationEvent.Pseudo_SubstatusWithNote, "substatus_note" },
    };
}
