/*
 * Resolves a user's home menu item and returns its menu name and page as a pair.
 */
using Obverel.Domain.Business.Menus.interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Menus.interfaces;
using Obverel.Domain.Models.Menus;
using Obverel.Domain.Models.User;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Menus
{
    public class HomeMenuInteractor : IHomeMenuInteractor
    {
        private readonly IUserRepository _userRepository;
        private readonly IMenuItemRepository _menuItemRepository;
        public HomeMenuInteractor(IUserRepository userRepository, IMenuItemRepository menuItemRepository)
        {
            _userRepository = userRepository;
            _menuItemRepository = menuItemRepository;
        }

        public async Task<(string, string)> GetForUser(string userId)
        {
            var userInfo = await _userRepository.GetUserInfoForClaimCheck(userId);
            // A missing user or an unset HomePage falls back to HomePage.HOME. If the chosen home
            // page has no menu item, a second lookup for HOME supplies the name and page instead.
            var baseMenuItem = (await _menuItemRepository.GetForMenuId((int)(userInfo?.HomePage ?? HomePage.HOME))) ?? (await _menuItemRepository.GetForMenuId((int)HomePage.HOME));
            return (baseMenuItem.MenuName, baseMenuItem.MenuPage);
        }
    }
}
