/*
 * Ties one group's sharing entry to a specific quick note.
 */
using Obverel.Domain.Models.ShareWith;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteShareWithGroup : ShareWithGroup
{
    public int QuickNoteId { get; set; }
}
