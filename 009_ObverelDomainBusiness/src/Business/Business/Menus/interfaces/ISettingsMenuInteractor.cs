/*
 * Declares building the settings menu for a user identified by ID.
 */
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Menus.interfaces;

public interface ISettingsMenuInteractor
{
    Task<SettingsMenu> GetSettingsMenu(string userId);
}
