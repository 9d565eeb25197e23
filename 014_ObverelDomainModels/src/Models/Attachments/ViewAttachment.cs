/*
 * Attachment read model adding a key, a creator reference and a creation date; Iid always mirrors
 * Id.
 */
using System;

namespace Obverel.Domain.Models.Attachments;

public class ViewAttachment : AttachmentBase
{
    public int Iid => Id;
    public int Id { get; set; }
    public ReferencedEntityStringId? CreatedBy { get; set; }
    public DateTime? CreatedDate { get; set; }
}
