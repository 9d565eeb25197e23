namespace Obverel.Domain.Business.Authentication.Models;

/// <summary>
/// The state of a signed-in user's session, as created, read or refreshed by the user session orchestrators.
/// </summary>
public class UserAuthenticatedSession
{
    public bool IsValid { get; set; }

    public string UserId { get; set; }

    public string SessionId { get; set; }

    /// <summary>
    /// Despite the Is prefix, this holds a WaitingForMfa value, not a bool.
    /// </summary>
    public WaitingForMfa IsWaitingForMfa { get; set; }

    public bool IsExpirationRolling { get; set; }

    public DateTime ExpirationDateLocal { get; set; }
}
