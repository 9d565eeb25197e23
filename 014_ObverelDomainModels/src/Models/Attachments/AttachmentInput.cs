/*
 * Input holding the entity id of an attachment; PrivateableAttachmentInput extends it.
 */
namespace Obverel.Domain.Models.Attachments;

public class AttachmentInput
{
    public int EntityId { get; set; }
}
