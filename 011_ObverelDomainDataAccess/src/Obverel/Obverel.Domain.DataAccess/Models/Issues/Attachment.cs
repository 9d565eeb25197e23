using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.Issues;

/// <summary>
/// Defines an attachment of an issue (a row of [Attachments]).
/// </summary>
public class Attachment : AttachmentBase
{
    /// <summary>
    /// Gets or sets the issue number.
    /// </summary>
    public int IssueNbr { get; set; }

    /// <summary>
    /// Gets or sets the modifier.
    /// </summary>
    public string? ModifiedBy { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is private.
    /// </summary>
    public bool IsPrivate { get; set; }
}
