/*
 * Fields for creating an attachment, adding a privacy flag, a file hash and a FileHashVersion
 * number.
 */
namespace Obverel.Domain.DataAccess.Models.Attachments
{
    public class CreatePrivateableAttachment : QueriedAttachmentBase
    {
        public bool IsPrivate { get; set; }
        public string FileHash { get; set; }
        public int FileHashVersion { get; set; }
    }
}
