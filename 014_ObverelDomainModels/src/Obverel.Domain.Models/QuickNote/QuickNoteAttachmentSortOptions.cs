/*
 * Quick note attachment sort fields: Id 0 through IsPrivate 5.
 */
namespace Obverel.Domain.Models.QuickNote
{
    public enum QuickNoteAttachmentSortOptions
    {
        Id,
        QuickNoteId,
        OrigFileName,
        CreatedBy,
        CreatedDate,
        IsPrivate
    }
}
