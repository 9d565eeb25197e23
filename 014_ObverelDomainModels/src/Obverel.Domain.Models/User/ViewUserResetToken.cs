using System;

namespace Obverel.Domain.Models.User;

/// <summary>
/// A password reset token issued to a user (a row of UserResetToken).
/// </summary>
public class ViewUserResetToken
{
    /// <summary>
    /// Id gets a fresh GUID per instance; Token gets none and must be set.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public int UserNbr { get; set; }
    public Guid Token { get; set; }
    public DateTime CreatedDate { get; set; }
    public int Context { get; set; }
}
