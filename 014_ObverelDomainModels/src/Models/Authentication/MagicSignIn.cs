using System;

namespace Obverel.Domain.Models.Authentication;

/// <summary>
/// Data object to represent a magic sign in/passwordless login link.
/// </summary>
public class MagicSignIn
{
    /// <summary>
    /// The internal ID/IID used in the database.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// The internal ID/IID used in the database of the user to tie the sign in to.
    /// </summary>
    public int UserIid { get; set; }

    /// <summary>
    /// The token used to complete the magic sign in process.
    /// </summary>
    public Guid Token { get; set; }

    /// <summary>
    /// When the magic sign in link will no longer available to login with.
    /// </summary>
    public DateTime ExpirationDateUtc { get; set; }

    /// <summary>
    /// When the magic sign in was created.
    /// </summary>
    public DateTime CreatedDateUtc { get; set; }
}
