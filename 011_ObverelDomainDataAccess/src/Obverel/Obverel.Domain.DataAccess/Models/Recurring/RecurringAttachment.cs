using Obverel.Domain.DataAccess.Models.Base;
using System.Data.Common;

namespace Obverel.Domain.DataAccess.Models.Issues;

/// <summary>
/// Defines an attachment of a recurring issue.
/// </summary>
public class RecurringAttachment : AttachmentBase
{
    /// <summary>
    /// Gets or sets the recurring issue identifier.
    /// </summary>
    public Int32 RecurringId { get; set; }

    /// <summary>
    /// Gets or sets the modifier.
    /// </summary>
    public String? ModifiedBy { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is private.
    /// </summary>
    public Boolean IsPrivate { get; set; }
}
