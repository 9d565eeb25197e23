/*
 * Read shape of an attachment that exposes the original file name and the creator's display name,
 * leaving out the stored file name and modifier fields.
 */
using System;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteAttachmentView
{
    public int Id { get; set; }
    public int QuickNoteId { get; set; }
    public string OriginalFileName { get; set; }
    public int FileSize { get; set; }
    public DateTime CreatedDate { get; set; }
    public string CreatedByName { get; set; }
    public bool IsPrivate { get; set; }
}
