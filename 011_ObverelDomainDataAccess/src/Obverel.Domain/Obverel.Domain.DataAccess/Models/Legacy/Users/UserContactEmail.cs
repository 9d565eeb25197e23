namespace Obverel.Domain.DataAccess.Models.Legacy.Users;

/// <summary>
/// A user (or a member of a group) and the email address that notifications for it go to.
/// </summary>
public class UserContactEmail
{
    public string UserId { get; set; }

    public string Email { get; set; }
}
