/*
 * Create shape plus the Id that identifies an existing attachment.
 */
namespace Obverel.Domain.DataAccess.Models.Attachments
{
    public class UpdatePrivateableAttachment : CreatePrivateableAttachment
    {
        public int Id { get; set; }
    }
}
