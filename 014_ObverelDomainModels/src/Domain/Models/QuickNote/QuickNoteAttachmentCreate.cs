/*
 * Carries the fields a caller supplies to add an attachment to a note; id and audit fields are
 * left to the stored model.
 */
namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteAttachmentCreate
{    
    public int QuickNoteId { get; set; }
    public string FileName { get; set; }
    public string OrigFileName { get; set; }
    public int FileSize { get; set; }
    public bool IsPrivate { get; set; }
}
