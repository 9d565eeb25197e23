namespace Obverel.Domain.Models;

/// <summary>
/// Every label may be null. Nothing here supplies a fallback term, so a missing label reaches
/// callers as null.
/// </summary>
public class Labels
{
    /// <summary>
    /// The term which the system uses to items that are handled by Obverel either as tickets or issues.
    /// </summary>
    public string? Issue { get; set; }

    /// <summary>
    /// The plural form of the Issue label. So if Issue is set to Item, this value would be Items.
    /// </summary>
    public string? IssuePlural { get; set; }

    /// <summary>
    /// The name provided to the text field where users could put the subject was requested to be re-labeled as well.
    /// </summary>
    public string? IssueSubject { get; set; }

    /// <summary>
    /// The name provided at the system level for the issue types that are selected when a user adds a new time.
    /// </summary>
    public string? IssueType { get; set; }
}
