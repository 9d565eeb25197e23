/*
 * Modes numbered from 1; the default value 0 names no member.
 */
namespace Obverel.Domain.Models.Email.Incoming
{
    public enum CcUserMappingType: int
    {
        ExistingUsersOnly = 1,
        Template = 2,
        Defaults = 3
    }
}
