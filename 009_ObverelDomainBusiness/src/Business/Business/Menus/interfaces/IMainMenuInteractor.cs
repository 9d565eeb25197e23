/*
 * Declares building the main menu contents for a given user.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Menus.interfaces;

public interface IMainMenuInteractor
{
    Task<MainMenu> GetMainMenuItems(IUserIds user);
}
