/*
 * Attachment view that adds a blocked flag and the file hash on top of the private flag.
 */
namespace Obverel.Domain.Models.Attachments;

public class BlockablePrivateableViewAttachment : PrivateableViewAttachment
{
    public bool IsBlocked { get; set; }
    public string FileHash { get; set; } = null!;
}
