/*
 * Extends the share input with its own id, display names, the sharer and the share date as read
 * back.
 */
using System;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteShareExisting : QuickNoteShareCreate
{
    public int Id { get; set; }
    public string QuickNoteName { get; set; }
    public string ShareWithName { get; set; }
    public string SharedBy { get; set; }
    public string SharedByName { get; set; }
    public DateTime SharedDate { get; set; }
}
