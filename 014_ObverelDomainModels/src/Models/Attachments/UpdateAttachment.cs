/*
 * Attachment update model whose read-only Iid always mirrors Id.
 */
namespace Obverel.Domain.Models.Attachments;

public class UpdateAttachment : AttachmentBase
{
    public int Iid => Id;
    public int Id { get; set; }
}
