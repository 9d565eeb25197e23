#nullable disable
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Attachments;

/// <summary>
///     This class handles the logic behind saving and retrieving custom logo images. Note that there are two broad
///     categories of logos - System and Organizations. System logos can be changed by any SysAdmin user.
///     Organization logos are more complicated. They can be changed by users with the Manage Organizations
///     permission, subject to a second permission check.
/// </summary>
public class LogoInteractor(
    IAttachmentStorage attachmentStorage,
    IApplicationParameterInteractor applicationParameterInteractor,
    IApplicationLicenseInteractor applicationLicenseInteractor,
    IOrganizationRepository organizationRepository)
    : ILogoInteractor
{
    private readonly IAttachmentStorage _attachmentStorage = attachmentStorage;
    private readonly IApplicationParameterInteractor _parameterRepository = applicationParameterInteractor;

    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor = applicationLicenseInteractor;

    private readonly IOrganizationRepository _organizationRepository = organizationRepository;

    /// <summary>
    /// These are the only system logo types SaveSystemLogo can store.
    /// </summary>
    private static readonly IReadOnlyDictionary<SystemLogoType, Globals.ApplicationParameter>
        _applicationParameterMapping =
            new Dictionary<SystemLogoType, Globals.ApplicationParameter>
            {
                { SystemLogoType.Favicon, Globals.ApplicationParameter.FAVICON },
                { SystemLogoType.LoginLogoLeft, Globals.ApplicationParameter.LOGINLOGO },
                { SystemLogoType.LoginLogoRight, Globals.ApplicationParameter.OBVERELLOGO },
                { SystemLogoType.TitleBarLogo, Globals.ApplicationParameter.LOGOTITLEBAR },
                { SystemLogoType.LeftMenuLogo, Globals.ApplicationParameter.LOGOLEFTMENU }
            };

    /// <summary>
    ///     Users can change organization logos if they have the Manage Organizations permission
    ///     and the ManageCustomOrganizationLogo permission.
    /// </summary>
    private bool DoesUserHavePermissionToUpdateOrganizationLogos(string currentUserId)
    {
        return _applicationLicenseInteractor.DoesUserHavePermission(currentUserId,
                   LicensingPermissions.UserPermissions.ManageOrganizations) &&
               _applicationLicenseInteractor.DoesUserHavePermission(currentUserId,
                   LicensingPermissions.UserPermissions.ManageCustomOrganizationLogo);
    }

    public async Task SaveSystemLogo(SystemLogoType logoType, Stream content, string name, string userId)
    {
        // The check runs before anything is written, so a rejected user never leaves a stored file
        // behind.
        if (!_applicationLicenseInteractor.IsUserSysAdmin(userId))
        {
            throw new UnauthorizedAccessException();
        }

        // Logo types without an entry in the mapping are silently ignored: nothing is stored and
        // no exception is thrown.
        if (_applicationParameterMapping.TryGetValue(logoType, out var systemParameter))
        {
            // The file is stored first because the parameter records the location that Save
            // returns. If setting the parameter fails, the stored file is kept.
            var saveLocation = await _attachmentStorage.Save(content, name, SaveLocation.Logos);
            _parameterRepository.SetApplicationParameter(systemParameter, saveLocation, userId);
        }
    }

    public async Task SaveOrganizationLogo(OrganizationLogoType logoType, int organizationId, Stream content,
        string name, string userId)
    {
        // Both permissions are required. The second is not queried when the first fails.
        if (!DoesUserHavePermissionToUpdateOrganizationLogos(userId))
        {
            throw new UnauthorizedAccessException();
        }

        var saveLocation = await _attachmentStorage.Save(content, name, SaveLocation.Logos);
        // The logo type is passed as its enum member name, so renaming a member changes the value
        // sent to the repository.
        await _organizationRepository.UpdateLogo(organizationId, logoType.ToString(), saveLocation, userId);
    }

    public byte[] GetLogoBytes(string filename)
    {
        return _attachmentStorage.GetLogoBytes(filename);
    }

    /// <summary>
    ///     This method returns the Title Bar logo based on whether the user's organization has a custom
    ///     organization logo specified or not. If it doesn't have a custom organization logo she's allowed
    ///     to use, it simply returns the default system Title Bar logo.
    /// </summary>
    public async Task<Logo?> GetTitleBarLogoFilenameAndUrlForUser(string userId)
    {
        var retVal = await _organizationRepository.GetTitleBarLogoFilenameAndUrlForUser(userId);
        // An empty filename counts as no custom logo, so the system Title Bar logo is used
        // instead.
        if (retVal == null || string.IsNullOrEmpty(retVal.Filename))
        {
            retVal = new Logo
            {
                Filename = _parameterRepository.GetApplicationParameterValueOrDefaultAsString(
                    Globals.ApplicationParameter.LOGOTITLEBAR),
                Url = _parameterRepository.GetApplicationParameterValueOrDefaultAsString(
                    Globals.ApplicationParameter.LOGOTITLEBARLINK, "")
            };
        }

        return retVal;
    }

    /// <summary>
    ///     This method returns the Main Menu logo based on whether the user's organization has a custom
    ///     organization logo specified or not. If it doesn't have a custom organization logo she's allowed
    ///     to use, it simply returns the default system Main Menu logo.
    /// </summary>
    public async Task<Logo?> GetMainMenuLogoFilenameAndUrlForUser(string userId)
    {
        var retVal = await _organizationRepository.GetMainMenuLogoFilenameAndUrlForUser(userId);
        // As with the Title Bar logo, a null result or empty filename falls back to the system
        // Left Menu parameters.
        if (retVal == null || string.IsNullOrEmpty(retVal.Filename))
        {
            retVal = new Logo
            {
                Filename = _parameterRepository.GetApplicationParameterValueOrDefaultAsString(
                    Globals.ApplicationParameter.LOGOLEFTMENU),
                Url = _parameterRepository.GetApplicationParameterValueOrDefaultAsString(
                    Globals.ApplicationParameter.LOGOLEFTMENULINK, "")
            };
        }

        return retVal;
    }

    public Task<string?> GetFavicon()
    {
        // The parameter is read synchronously and wrapped in a completed task, so awaiting this
        // never yields.
        return Task.FromResult(_parameterRepository.GetApplicationParameterValueOrDefaultAsString(
            Globals.ApplicationParameter.FAVICON));
    }
}
