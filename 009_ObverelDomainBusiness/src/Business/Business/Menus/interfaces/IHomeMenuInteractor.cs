/*
 * Declares looking up a user's home menu ID and its first page ID.
 */
namespace Obverel.Domain.Business.Menus.interfaces;

public interface IHomeMenuInteractor
{
    Task<(string menuId, string firstPageId)> GetForUser(string userId);
}
