using System;

namespace Obverel.Domain.Models.Authentication;

/// <summary>
/// Holds data only. Nothing here compares Expiration with the clock or extends it, so callers must
/// apply the rolling rule. UserId and SessionId stay null until assigned.
/// </summary>
public class UserSession
{
    /// <summary>
    /// The users external identifier. This references the IID from the database.
    /// </summary>
    public string UserId { get; set; }

    /// <summary>
    /// The current session/jwt id that was created. This matches the claim created by JWT.
    /// </summary>
    public string SessionId { get; set; }

    /// <summary>
    /// If the expiration is supposed to roll out with usage.
    /// "False" = Hard expiration. Once expiration hits, the session has to be logged out with no way to extend.
    /// "True" = Rolling expiration. Upon expiration, the session may be extended by the user to keep being logged in.
    /// </summary>
    public bool IsExpirationRolling { get; set; }

    /// <summary>
    /// The date-time if the session is still active.
    /// If <see cref="IsExpirationRolling"/> is false, the session becomes expired.
    /// If <see cref="IsExpirationRolling"/> is true, the session is able to roll a new expiration when requested.
    /// </summary>
    public DateTime Expiration { get; set; }
}
