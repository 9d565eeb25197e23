/*
 * Describes a stored quick note attachment: which note it belongs to, its stored and original file
 * names, its size, who created and changed it, and a privacy flag.
 */
using System;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteAttachment
{
    public int Id { get; set; }
    public int QuickNoteId { get; set; }
    public string FileName { get; set; }
    public int FileSize { get; set; }
    public string OrigFileName { get; set; }
    public string CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public string ModifiedBy { get; set; }
    /// <summary>
    /// Nullable, so an attachment that has never been changed can carry no modified date, while
    /// CreatedDate always holds a value.
    /// </summary>
    public DateTime? ModifiedDate { get; set; }
    public bool IsPrivate { get; set; }
}
