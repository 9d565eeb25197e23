/*
 * Quick note share sort fields: Id 0 through SharedDate 5.
 */
namespace Obverel.Domain.Models.QuickNote
{
    public enum QuickNoteShareSortOptions
    {
        Id,
        QuickNoteName,
        ShareWithName,
        SharedBy,
        SharedByName,
        SharedDate,
    }
}
