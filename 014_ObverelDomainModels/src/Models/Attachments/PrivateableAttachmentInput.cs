/*
 * Attachment input that also states whether the attachment is private.
 */
namespace Obverel.Domain.Models.Attachments;

public class PrivateableAttachmentInput : AttachmentInput
{
    public bool IsPrivate { get; set; }
}
