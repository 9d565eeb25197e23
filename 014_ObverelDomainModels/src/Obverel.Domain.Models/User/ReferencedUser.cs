namespace Obverel.Domain.Models.User;

/// <summary>
/// A reference to a user account: its display name, its user id and its user number.
/// </summary>
public class ReferencedUser : ReferencedEntityStringId
{
    public ReferencedUser() { } // Used for System.Text.Json

    public ReferencedUser(string? name, string? systemId, int userIid) : base(name, systemId, userIid) { }
}
