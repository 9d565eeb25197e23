/*
 * Ties one user's sharing entry to a specific quick note.
 */
using Obverel.Domain.Models.ShareWith;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteShareWithUser : ShareWithUser
{
    public int QuickNoteId { get; set; }
}
