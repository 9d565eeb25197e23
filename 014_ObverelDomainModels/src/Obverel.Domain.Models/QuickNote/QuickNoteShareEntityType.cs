/*
 * Users are 1 and groups 2; the default value, 0, matches no member.
 */
namespace Obverel.Domain.Models.QuickNote
{
    public enum QuickNoteShareEntityType
    {
        User = 1,
        Group = 2
    }
}
