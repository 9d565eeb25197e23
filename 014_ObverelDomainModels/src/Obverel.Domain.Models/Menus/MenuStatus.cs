/*
 * Menu states fixed at 1 to 5; the default 0 names no state.
 */
namespace Obverel.Domain.Models.Menus
{
    public enum MenuStatus
    {
        Available = 1,
        Hidden = 2,
        DisabledCanEnable = 3,
        DisabledCannotEnable = 4,
        NotLicensed = 5
    }
}
