namespace Obverel.Domain.Business.Issues.TimeOpen;

/// <summary>
/// How long an issue has been open, in working time.
/// </summary>
public class IssueTimeOpen
{
    /// <summary>Working time open, not counting non-working days.</summary>
    public TimeSpan TotalOpen { get; set; }

    /// <summary>Working time open, also not counting the time the issue was paused by its substatus.</summary>
    public TimeSpan AdjustedOpen { get; set; }
}
