using System;

#nullable enable

namespace Obverel.Domain.Models.User;

/// <summary>
/// A stored password hash of a user (a row of UserPasswords).
/// </summary>
public class ViewUserPassword
{
    /// <summary>
    /// Each new instance gets a fresh GUID, so an unsaved row already has an Id.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public int UserNbr { get; set; }
    public byte[]? Hash { get; set; }
    /// <summary>
    /// Salt defaults to an empty array and is never null, while Hash may be null.
    /// </summary>
    public byte[] Salt { get; set; } = Array.Empty<byte>();
    public long WorkFactor { get; set; }
    public int HasherId { get; set; }
    public DateTime CreatedDate { get; set; }
    public bool IsPasswordExpirationForced { get; set; }
}
