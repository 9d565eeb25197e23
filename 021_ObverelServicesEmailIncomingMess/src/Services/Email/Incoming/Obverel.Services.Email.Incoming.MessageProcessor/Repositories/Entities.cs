/*
 * Data carriers returned by or passed to the message processor's repositories. Most are immutable,
 * with every value fixed by the constructor. Subscriptions, SubscriptionSettings and
 * IemIssuesNotesInsertResult instead expose setters and start at null, false or 0.
 * QuickPickIdAndName is the slim form that MailboxQuickPickRetriever scans by whole word before it
 * loads the full QuickPick by id.
 */
using Dapper;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Exceptions;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories {
  /// <summary>
  /// Holds one SubscriptionSettings per channel; each is null until assigned.
  /// </summary>
  public class Subscriptions {
    public SubscriptionSettings Email { get; set; }
    public SubscriptionSettings Page { get; set; }
  }

  /// <summary>
  /// One flag per event, each false until set.
  /// </summary>
  public class SubscriptionSettings {
    public bool Submit { get; set; }
    public bool Assign { get; set; }
    public bool Note { get; set; }
    public bool Close { get; set; }
    public bool Escalate { get; set; }
    public bool NextAction { get; set; }
  }

  /// <summary>
  /// The same six events as SubscriptionSettings, flattened into twelve read-only flags. The
  /// constructor takes its arguments event by event, email before page. Because every argument is a
  /// bool, swapping two still compiles and silently swaps the channels.
  /// </summary>
  public class EmailNotification {
    public EmailNotification(bool submitEmail, bool submitPage, bool assignEmail, bool assignPage, bool noteEmail, bool notePage, bool closeEmail, bool closePage, bool escalateEmail, bool escalatePage, bool nextActionEmail, bool nextActionPage) {
      SubmitEmail = submitEmail;
      SubmitPage = submitPage;
      AssignEmail = assignEmail;
      AssignPage = assignPage;
      NoteEmail = noteEmail;
      NotePage = notePage;
      CloseEmail = closeEmail;
      ClosePage = closePage;
      EscalateEmail = escalateEmail;
      EscalatePage = escalatePage;
      NextActionEmail = nextActionEmail;
      NextActionPage = nextActionPage;
    }

    public bool SubmitEmail { get; }
    public bool SubmitPage { get; }
    public bool AssignEmail { get; }
    public bool AssignPage { get; }
    public bool NoteEmail { get; }
    public bool NotePage { get; }
    public bool CloseEmail { get; }
    public bool ClosePage { get; }
    public bool EscalateEmail { get; }
    public bool EscalatePage { get; }
    public bool NextActionEmail { get; }
    public bool NextActionPage { get; }
  }

  /// <summary>
  /// All four values are read-only once constructed. SlId is a separate value from SlaId.
  /// </summary>
  public class FindSlaToApplyResult {
    public FindSlaToApplyResult(int severityId, int slaId, int slId, string submittedBy) {
      SeverityId = severityId;
      SlaId = slaId;
      SlId = slId;
      SubmittedBy = submittedBy;
    }

    public int SeverityId { get; }
    public int SlaId { get; }
    public int SlId { get; }
    public string SubmittedBy { get; }
  }

  /// <summary>
  /// Has no constructor and a public setter, so a query mapper can fill it; CreatedIssueNbr is 0
  /// until set.
  /// </summary>
  public class IemIssuesNotesInsertResult {
    public int CreatedIssueNbr { get; set; }
  }

  /// <summary>
  /// The constructor maps locationId to Id and locationName to Name. Iid and Name can change later,
  /// while Id stays fixed.
  /// </summary>
  public class Location {
    public Location(int iid, string locationId, string locationName) {
      Iid = iid;
      Id = locationId;
      Name = locationName;
    }

    public int Iid { get; set; }
    public string Id { get; }
    public string Name { get; set; }
  }

  public class Priority {
    public Priority(int priorityId) {
      Id = priorityId;
    }

    public int Id { get; }
  }

  /// <summary>
  /// Immutable once built. Apart from Id, IssueTypeId is the only non-nullable id, so every
  /// QuickPick carries an issue type, while each other id may be null.
  /// </summary>
  public class QuickPick {
    public QuickPick(int id, string name, string subject, string description, int? severityId, int issueTypeId, int? subType1Id, int? subType2Id, int? subType3Id, int? subType4Id, int? assignedToIid, int? classId, int? nextActionedToIid, int? priorityId, int? subStatusId, int? organizationId, int? locationIid) {
      Id = id;
      Name = name;
      Subject = subject;
      Description = description;
      SeverityId = severityId;
      IssueTypeId = issueTypeId;
      SubType1Id = subType1Id;
      SubType2Id = subType2Id;
      SubType3Id = subType3Id;
      SubType4Id = subType4Id;
      AssignedToIid = assignedToIid;
      ClassId = classId;
      NextActionedToIid = nextActionedToIid;
      PriorityId = priorityId;
      SubStatusId = subStatusId;
      OrganizationId = organizationId;
      LocationIid = locationIid;
    }

    public int Id { get; }
    public string Name { get; }
    public string Subject { get; }
    public string Description { get; }
    public int? SeverityId { get; }
    public int IssueTypeId { get; }
    public int? SubType1Id { get; }
    public int? SubType2Id { get; }
    public int? SubType3Id { get; }
    public int? SubType4Id { get; }
    public int? AssignedToIid { get; }
    public int? ClassId { get; }
    public int? NextActionedToIid { get; }
    public int? PriorityId { get; }
    public int? SubStatusId { get; }
    public int? OrganizationId { get; }
    public int? LocationIid { get; }
  }

  /// <summary>
  /// Holds just enough to test names against a subject without loading every full QuickPick.
  /// </summary>
  public class QuickPickIdAndName {
    public QuickPickIdAndName(int id, string name) {
      Id = id;
      Name = name;
    }

    public int Id { get; }
    public string Name { get; }
  }

  /// <summary>
  /// SubstatusProcessOrder is a short rather than an int, so the constructor takes a short for it.
  /// SubstatusID and SubstatusConditionID use a capital "ID".
  /// </summary>
  public class SubstatusRuleResult {
    public SubstatusRuleResult(short substatusProcessOrder, string substatusEvent, int substatusId, int substatusConditionId) {
      SubstatusProcessOrder = substatusProcessOrder;
      SubstatusEvent = substatusEvent;
      SubstatusID = substatusId;
      SubstatusConditionID = substatusConditionId;
    }

    public short SubstatusProcessOrder { get; }
    public string SubstatusEvent { get; }
    public int SubstatusID { get; }
    public int SubstatusConditionID { get; }
  }

  /// <summary>
  /// Every value is a non-nullable int fixed at construction.
  /// </summary>
  public class SurveyRule {
    public SurveyRule(int surveyId, int closedIssueCount, int interval, int classId, int issueTypeId, int subStatusId) {
      SurveyId = surveyId;
      ClosedIssueCount = closedIssueCount;
      Interval = interval;
      ClassId = classId;
      IssueTypeId = issueTypeId;
      SubStatusId = subStatusId;
    }

    public int SurveyId { get; }
    public int ClosedIssueCount { get; }
    public int Interval { get; }
    public int ClassId { get; }
    public int IssueTypeId { get; }
    public int SubStatusId { get; }
  }
}
