/*
 * Group share sort fields: GroupId 0 through ShareId 3.
 */
namespace Obverel.Domain.Models.QuickNote
{
    public enum QuickNoteShareWithGroupSortOptions
    {
        GroupId,
        GroupDisplayName,
        QuickNoteId,
        ShareId
    }
}
