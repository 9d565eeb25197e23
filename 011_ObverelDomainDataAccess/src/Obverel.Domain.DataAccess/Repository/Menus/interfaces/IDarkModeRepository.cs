/*
 * One async call sets a user's dark mode state and returns a boolean.
 */
namespace Obverel.Domain.DataAccess.Repository.Menus.interfaces;

public interface IDarkModeRepository
{
    Task<bool> SetDarkModeState(bool state, string user);
}
