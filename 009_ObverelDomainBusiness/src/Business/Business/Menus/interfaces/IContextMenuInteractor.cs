/*
 * Declares building the context menu for a given page and entity, for a user.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Menus.interfaces;

public interface IContextMenuInteractor
{
    Task<ContextMenu> GetContextMenu(string pageId, string entityId, IUserIds user);
}
