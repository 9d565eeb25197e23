using System;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

/// <summary>
/// Base class containing common properties for Issue models.
/// </summary>
public abstract class IssueDTOBase
{
    /// <summary>
    /// The unique ID/key of the issue.
    /// </summary>
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid { get; set; }

    /// <summary>
    /// The user-assigned ID of the issue.
    /// </summary>
    [SwaggerSchema(Nullable = false, ReadOnly = true)]
    public int Id { get; set; }

    /// <summary>
    /// IssueNumber is read-only from a user perspective. 
    /// Although it will be visible to the user and can be used in searches, queries, reports, etc. thru the UI. 
    /// This is a by-product of using an IDENTITY column in the DB. The database controls auto-numbering the records.
    /// </summary>
    [SwaggerSchema(Nullable = false, ReadOnly = true)]
    public int IssueNumber { get; set; }

    /// <summary>
    /// Labor hours.
    /// </summary>
    [SwaggerSchema("__laborHours", ReadOnly = true, Nullable = true)]
    public int? LaborHours { get; set; }

    /// <summary>
    /// Auto-assign type.
    /// </summary>
    [SwaggerSchema("__autoAssignType", ReadOnly = true, Nullable = true)]
    public string? AutoAssignType { get; set; }

    /// <summary>
    /// Indicates if this is a global issue.
    /// </summary>
    [SwaggerSchema("__isGlobalIssue", ReadOnly = true, Nullable = false)]
    public bool IsGlobalIssue { get; set; }

    /// <summary>
    /// Indicates if this is a child issue.
    /// </summary>
    [SwaggerSchema("__isChildIssue", ReadOnly = true, Nullable = false)]
    public bool IsChildIssue { get; set; }

    /// <summary>
    /// The parent issue.
    /// </summary>
    [SwaggerSchema("__parentIssue", ReadOnly = true, Nullable = true)]
    public ReferencedEntityIntIdDTO? ParentIssue { get; set; }

    /// <summary>
    /// The user who entered the issue.
    /// </summary>
    [SwaggerSchema("__enteredByUser", ReadOnly = true, Nullable = true)]
    public ReferencedEntityStringIdDTO? EnteredByUser { get; set; }

    /// <summary>
    /// The date and time the issue was entered.
    /// </summary>
    [SwaggerSchema("__enteredDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? EnteredDate { get; set; }

    /// <summary>
    /// The user who closed the issue.
    /// </summary>
    [SwaggerSchema("__closedByUser", ReadOnly = true, Nullable = true)]
    public ReferencedEntityStringIdDTO? ClosedByUser { get; set; }

    /// <summary>
    /// The date and time the issue was closed.
    /// </summary>
    [SwaggerSchema("__closedDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? ClosedDate { get; set; }

    /// <summary>
    /// The date and time the issue was assigned.
    /// </summary>
    [SwaggerSchema("__assignedDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? AssignedDate { get; set; }

    /// <summary>
    /// The user who reopened the issue.
    /// </summary>
    [SwaggerSchema("__reopenedByUser", ReadOnly = true, Nullable = true)]
    public ReferencedEntityStringIdDTO? ReopenedByUser { get; set; }

    /// <summary>
    /// The date and time the issue was reopened.
    /// </summary>
    [SwaggerSchema("__reopenedDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? ReopenedDate { get; set; }

    /// <summary>
    /// The date of the next action for this issue.
    /// </summary>
    [SwaggerSchema("__nextActionDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? NextActionDate { get; set; }

    /// <summary>
    /// The user who performed the last activity.
    /// </summary>
    [SwaggerSchema("__lastActivityByUser", ReadOnly = true, Nullable = true)]
    public ReferencedEntityStringIdDTO? LastActivityByUser { get; set; }

    /// <summary>
    /// The date and time of the last activity.
    /// </summary>
    [SwaggerSchema("__lastActivityDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? LastActivityDate { get; set; }

    /// <summary>
    /// The escalation date.
    /// </summary>
    [SwaggerSchema("__escalateDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? EscalateDate { get; set; }

    /// <summary>
    /// The first response time.
    /// </summary>
    [SwaggerSchema("__firstResponseTime", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? FirstResponseTime { get; set; }

    /// <summary>
    /// Indicates if this is a first call resolution.
    /// </summary>
    [SwaggerSchema("__isFirstCallResolution", ReadOnly = true, Nullable = false)]
    public bool IsFirstCallResolution { get; set; }

    /// <summary>
    /// The method used to submit the issue.
    /// </summary>
    [SwaggerSchema("__submissionMethod", ReadOnly = true, Nullable = false)]
    public SubmissionMethod SubmissionMethod { get; set; }

    /// <summary>
    /// The adjusted time the issue was open.
    /// </summary>
    [SwaggerSchema("__adjustedTimeOpen", ReadOnly = true, Nullable = true)]
    public TimeSpan? AdjustedTimeOpen { get; set; }

    /// <summary>
    /// The total time the issue was open.
    /// </summary>
    [SwaggerSchema("__totalTimeOpen", ReadOnly = true, Nullable = true)]
    public TimeSpan? TotalTimeOpen { get; set; }
}
