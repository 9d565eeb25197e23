/*
 * Immutable pair of an identifier and a display name, fixed at construction.
 */
namespace Obverel.Domain.Business.IssueHub.Models;

public class NewTab
{
    public Guid Id { get; }
    public string DisplayName { get; }

    public NewTab(Guid id, string displayName)
    {
        Id = id;
        DisplayName = displayName;
    }
}
