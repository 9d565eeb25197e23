/*
 * A stored quick note as read back, pairing the owner and modifier ids with display names and
 * carrying its sharing state and dates.
 */
using System;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteExisting
{
    public string Name { get; set; }
    public string Snippet { get; set; }
    public int Id { get; set; }
    public QuickNoteType Type { get; set; }
    public string OwnerId { get; set; }
    public string OwnerName { get; set; }
    /// <summary>
    /// Nullable, so besides true and false a note can come back with no sharing state at all.
    /// </summary>
    public bool? IsShared { get; set; }
    public string ModifiedBy { get; set; }
    public string ModifiedByName { get; set; }

    public DateTime CreatedDate { get; set; }
    public DateTime ModifiedDate { get; set; }
}
