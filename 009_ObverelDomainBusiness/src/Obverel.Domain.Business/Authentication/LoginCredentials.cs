namespace Obverel.Domain.Business.Authentication;

/// <summary>
/// What a user typed on the sign-in form.
/// </summary>
public class LoginCredentials
{
    public string UserId { get; set; }

    public string Password { get; set; }

    /// <summary>The Active Directory connection chosen for an AD sign-in.</summary>
    public int? DomainId { get; set; }
}
