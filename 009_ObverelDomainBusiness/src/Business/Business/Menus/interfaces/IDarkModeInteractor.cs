namespace Obverel.Domain.Business.Menus.interfaces;

/// <summary>
/// Handles updating the user dark mode setting
/// </summary>
public interface IDarkModeInteractor
{
    /// <summary>
    /// Handles updating the state of the dark mode for the user
    /// </summary>
    /// <param name="user"></param>
    /// <param name="state"></param>
    /// <returns>The new value of the state</returns>
    Task<bool> SetDarkModeState(string user, bool state);
}
