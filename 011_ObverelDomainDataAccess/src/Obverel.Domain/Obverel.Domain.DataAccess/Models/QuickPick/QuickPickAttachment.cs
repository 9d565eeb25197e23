/*
 * Attachment tied to a quick pick by id, with a privacy flag and a ModifiedBy string.
 */
using Obverel.Domain.DataAccess.Models.Base;

namespace Obverel.Domain.DataAccess.Models.QuickPick;

public class QuickPickAttachment : AttachmentBase
{
    public int QuickPickID { get; set; }

    public bool IsPrivate { get; set; }

    public string ModifiedBy { get; set; }
}
