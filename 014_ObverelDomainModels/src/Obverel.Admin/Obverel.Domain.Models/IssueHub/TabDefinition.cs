namespace Obverel.Domain.Models.IssueHub;

/// <summary>
/// Definition object for the tabs in the IssueHub.
/// 
/// No curly braces, object is immutable.
/// </summary>
public class TabDefinition(string tabId, string displayName, bool canBeToggled, bool canBeDeleted,
    bool canBeRenamed, bool hasCounts = true)
{
    public string TabId { get; } = tabId;
    public string DisplayName { get; } = displayName;
    /// <summary>
    /// Defaults to true; it is the only optional constructor argument.
    /// </summary>
    public bool HasCounts { get; } = hasCounts;
    public bool CanBeToggled { get; } = canBeToggled;
    public bool CanBeDeleted { get; } = canBeDeleted;
    public bool CanBeRenamed { get; } = canBeRenamed;
}
