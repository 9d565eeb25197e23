/*
 * User share sort fields: UserId 0 through ShareId 3.
 */
namespace Obverel.Domain.Models.QuickNote
{
    public enum QuickNoteShareWithUserSortOptions
    {
        UserId,
        UserDisplayName,
        QuickNoteId,
        ShareId
    }
}
