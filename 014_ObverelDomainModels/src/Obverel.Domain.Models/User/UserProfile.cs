namespace Obverel.Domain.Models.User;

/// <summary>
/// The public profile of a user, with what the user may do.
/// </summary>
public class UserProfile
{
    /// <summary>
    /// Carries both the string UserID and the numeric UserNumber of the same user.
    /// </summary>
    public string UserID { get; set; }
    public int UserNumber { get; set; }
    public string DisplayName { get; set; }
    public string EMail { get; set; }
    public PublicPermission Permission { get; set; }
}
