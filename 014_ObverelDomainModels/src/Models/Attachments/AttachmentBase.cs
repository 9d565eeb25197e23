/*
 * File metadata shared by attachment models: the owning entity id, the stored and original file
 * names, and the size.
 */
namespace Obverel.Domain.Models.Attachments;

public class AttachmentBase
{
    public int EntityId { get; set; }
    public string FileName { get; set; } = null!;
    public string OriginalFileName { get; set; } = null!;
    public int FileSize { get; set; }
}
