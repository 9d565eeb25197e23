/*
 * Reads the menu item for a menu ID and lists the custom menu options for the initiating user.
 */
using Obverel.Domain.DataAccess.Models.Menus;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.DataAccess.Repository.Menus.interfaces;

/// <summary>
/// Also carries the IActivatable members.
/// </summary>
public interface IMenuItemRepository : IActivatable
{
    Task<ViewMenuItem> GetForMenuId(int menuId);
    Task<IEnumerable<MenuOption>> GetCustomMenuItems(string initiatingUserId);
}
