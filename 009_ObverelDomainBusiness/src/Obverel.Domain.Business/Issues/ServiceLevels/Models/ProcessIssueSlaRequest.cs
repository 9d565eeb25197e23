/*
 * Plain mutable request object grouping an issue identifier, optional severity,
 * first-call-resolution flag, optional response time, submitter, assignee and mode.
 */
using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.Issues.ServiceLevels.Models;

public sealed class ProcessIssueSlaRequest
{
    public int IssueIid { get; set; }
    public int? SeverityIid { get; set; }
    public bool IsFirstCallResolution { get; set; }
    public DateTime? ResponseTime { get; set; }
    /// <summary>
    /// default! only suppresses nullable warnings, so Submitter and Assignee stay null until a
    /// caller sets them.
    /// </summary>
    public IUserIds Submitter { get; set; } = default!;
    public IUserIds Assignee { get; set; } = default!;
    public IssueMode Mode { get; set; }
}
