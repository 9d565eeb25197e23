/*
 * Declares the title bar for a user and session, a separate login title bar, and a user's help
 * menu.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Menus.interfaces;

public interface ITitleBarInteractor
{
    Task<TitleBar> GetTitleBar(IUserIds initiatingUser, string userSessionId);

    LoginTitleBar GetLoginTitleBar();

    Task<HelpMenu> GetHelpMenu(string userId);
}
