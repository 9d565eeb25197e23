/*
 * Declares logo handling: saving system-wide or per-organization logos from a stream, reading logo
 * bytes by file name, looking up the title bar or main menu logo for a user, and getting the
 * favicon.
 */
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Attachments.Interfaces;

public interface ILogoInteractor {
    Task SaveSystemLogo(SystemLogoType logoType, Stream content, string name, string userId);

    Task SaveOrganizationLogo(
        OrganizationLogoType logoType, int organizationId, Stream content, string name, string userId);

    byte[] GetLogoBytes(string filename);

    Task<Logo?> GetTitleBarLogoFilenameAndUrlForUser(string userId);

    Task<Logo?> GetMainMenuLogoFilenameAndUrlForUser(string userId);

    Task<string> GetFavicon();
}

public enum SystemLogoType {
    Favicon,
    LoginLogoLeft,
    LoginLogoRight,
    TitleBarLogo,
    LeftMenuLogo,
}

/// <summary>
/// Organization logos cover only two of the five system logo slots: title bar and left menu.
/// </summary>
public enum OrganizationLogoType {
    TitleBarLogo,
    LeftMenuLogo
}
