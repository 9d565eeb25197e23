/*
 * Assembles the data for the signed-in title bar, the login title bar and the help menu. The
 * signed-in title bar combines the user's logo, site title and display name with the product
 * version and several application-parameter flags. It also carries a support-links claim check and
 * the user dropdown options. Dropdown options are the pages of the site map's user dropdown link
 * group, filtered by the user's claims and passed through the label translator and then the entity
 * translator. The login title bar and the help menu are built only from application parameters and
 * the version repository.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Menus.interfaces;
using Obverel.Domain.Business.Translation.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Menus;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Business.Menus
{
    /// <summary>
    /// Interactor to create a TitleBar instance of the Title Bar properties
    /// </summary>
    public class TitleBarInteractor : ITitleBarInteractor
    {
        private readonly ILogoInteractor _logoInteractor;
        private readonly IOrganizationRepository _organizationRepository;
        private readonly IApplicationParameterInteractor _parameterInteractor;
        private readonly ISiteMap _siteMapInteractor;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILabelTranslator _labelTranslator;
        private readonly IEntityTranslator _entityTranslator;
        private readonly IVersionRepository _versionRepository;
        private readonly IUserRepository _userRepository;

        public TitleBarInteractor(ILogoInteractor logoInteractor, IOrganizationRepository organizationRepository, IApplicationParameterInteractor parameterInteractor, ISiteMap siteMapInteractor, IClaimsAuthorizer claimsAuthorizer, ILabelTranslator labelTranslator, IEntityTranslator entityTranslator, IVersionRepository versionRepository, IUserRepository userRepository)
        {
            this._logoInteractor = logoInteractor;
            this._organizationRepository = organizationRepository;
            this._parameterInteractor = parameterInteractor;
            this._siteMapInteractor = siteMapInteractor;
            this._claimsAuthorizer = claimsAuthorizer;
            this._labelTranslator = labelTranslator;
            this._entityTranslator = entityTranslator;
            this._versionRepository = versionRepository;
            this._userRepository = userRepository;
        }
        /// <summary>
        /// Construct an instance of the Title bar properties
        /// </summary>
        /// <param name="initiatingUser">UserIds object containing the initiating user's information.</param>
        /// <param name="userSessionId">The user's unique session identifier.</param>
        /// <returns>A collection of properties associated with the Title Bar</returns>
        public async Task<TitleBar> GetTitleBar(IUserIds initiatingUser, string userSessionId)
        {
            var logo = await this._logoInteractor.GetTitleBarLogoFilenameAndUrlForUser(initiatingUser.Id);
            // An organization-specific title wins; a null or empty one falls back to the
            // ObverelTitle application parameter, whose default here is an empty string.
            var siteTitle = await this._organizationRepository.GetSiteTitleForUser(initiatingUser.Id);
            if (string.IsNullOrEmpty(siteTitle))
            {
                siteTitle = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsString("ObverelTitle", "", false);
            }
            // The user record may be null; the username then becomes an empty string and
            // IsOnlineHelpEnabled treats the user as a non-agent.
            var user = await this._userRepository.GetUserInfoForClaimCheck(initiatingUser.Id);
            var username = user?.DisplayName ?? "";
            bool isPreventCsrfEnabled = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.IssPrevCsrfSFEnabled, false, false);

            var applicationUrl = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.URL);
            var isOnlineHelpEnabled = this.IsOnlineHelpEnabled(user);
            // One version record feeds both strings below: ProductVersion puts the product name
            // before the display name, and FullVersion reads as VersionName, then " - Build ",
            // then Build.
            var version = await this._versionRepository.GetCurrentProductVersion();

            return new TitleBar
            {
                Logo = logo,
                Title = siteTitle,
                Username = username,
                Options = await this.GetUserDropdownOptions(initiatingUser),
                IsOnlineHelpEnabled = isOnlineHelpEnabled,
                IsPreventCsrfEnabled = isPreventCsrfEnabled,
                ProductVersion = "Obverel " + version.DisplayName,
                FullVersion = version.VersionName + " - Build " + version.Build,
                ShouldShowSupportLinks = await this._claimsAuthorizer.Authorize(AuthorizationClaim.SUP_SUPPORT_VIEW, initiatingUser),
                ApplicationUrl = applicationUrl,
                CanSubmitAgentRequest = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean((Globals.ApplicationParameter.AgentRequestSubmit), false, false),
                UniqueSessionId = userSessionId,
                ShouldShowGuide = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.ShowGuide, false, false),
            };
        }

        /// <summary>
        /// Construct an instance of the Log-in Title Bar properties
        /// </summary>
        /// <returns>A collection of properties associated with the Log-in Title Bar</returns>
        public LoginTitleBar GetLoginTitleBar()
        {
            // No user is involved here; both logos and the title come straight from application
            // parameters.
            return new LoginTitleBar
            {
                LeftLogo = this.GenerateLogo(Globals.ApplicationParameter.LogoLeftFilename, Globals.ApplicationParameter.LogoLeftURL),
                RightLogo = this.GenerateLogo(Globals.ApplicationParameter.LogoRightFilename, Globals.ApplicationParameter.LogoRightURL),
                Title = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.ObverelTitle)
            };
        }

        /// <summary>
        /// Construct an instance of the Help Menu properties
        /// </summary>
        /// <param name="userId">The unique identifier of the user being referenced.</param>
        /// <returns>A collection of properties associated with the Help Menu</returns>
        public async Task<HelpMenu> GetHelpMenu(string userId)
        {
            var version = await this._versionRepository.GetCurrentProductVersion();

            // The version string uses the same VersionName, " - Build ", Build format as
            // FullVersion in GetTitleBar.
            return new HelpMenu
            {
                Version = version.VersionName + " - Build " + version.Build,
                SiteId = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.LicensedSiteID),
            };
        }

        /// <summary>
        /// Each logo pairs a filename parameter with a URL parameter, both read as strings using
        /// the interactor's default.
        /// </summary>
        private Logo GenerateLogo(Globals.ApplicationParameter filenameParameter, Globals.ApplicationParameter urlParameter)
        {
            return new Logo
            {
                Filename = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsString(filenameParameter),
                Url = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsString(urlParameter)
            };
        }

        private bool IsOnlineHelpEnabled(Models.User.UserInfoForClaimCheck user)
        {
            var onlineHelpEnabledOption = this._parameterInteractor.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.OnlineHelpEnabled);
            // The parameter value is matched exactly. "All Users" enables help for everyone,
            // "Agents" enables it only for users flagged as agents, and any other value, including
            // an unset one, disables it. For example, "Agents" with a null user gives false.
            switch (onlineHelpEnabledOption)
            {
                case "All Users":
                    return true;
                case "Agents":
                    return user?.IsAgent ?? false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Build the user dropdown options the initiating user is authorized to see.
        /// </summary>
        /// <param name="initiatingUser">UserIds object containing the initiating user's information.</param>
        /// <returns>UserDropdownOption collection</returns>
        private async Task<IEnumerable<UserDropdownOption>> GetUserDropdownOptions(IUserIds initiatingUser)
        {
            // Collects the claims the user passed, so that the final filter can admit pages by
            // claim.
            var authorizedClaims = new List<AuthorizationClaim>();

            var linkGroup = this._siteMapInteractor.GetUserDropdownLinkGroup();

            // Materialized because the pages are enumerated twice, once for the claim checks and
            // once for the final filter; site-map order is kept.
            var pages = this._siteMapInteractor.GetSiteMap().Where(p => linkGroup.Pages.Contains(p.Id)).ToList();

            foreach (Page page in pages)
            {
                // Only pages with a required claim are checked, and each check is awaited in turn.
                // A claim shared by several pages is therefore checked and added once per page.
                if (page.RequiredClaim.HasValue && await this._claimsAuthorizer.Authorize((AuthorizationClaim)page.RequiredClaim, initiatingUser))
                {
                    authorizedClaims.Add((AuthorizationClaim)page.RequiredClaim);
                }
            }

            // The Select below is deferred, so translation runs only when the caller enumerates
            // the options. That happens after both of these setup calls have completed.
            await this._labelTranslator.SetupTranslations();
            await this._entityTranslator.SetupTranslation(initiatingUser.Id, EntityType.User);

            // Pages without a claim always appear; a page with a claim appears when that claim was
            // authorized for any page in the group.
            return pages.Where(p => !p.RequiredClaim.HasValue || authorizedClaims.Contains((AuthorizationClaim)p.RequiredClaim))
            .Select(p => this.GenerateUserDropdownOption(p));
        }

        private UserDropdownOption GenerateUserDropdownOption(Page p)
        {
            return new UserDropdownOption
            {
                Text = this.GetTranslatedText(p.Title),
                Url = this.GetTranslatedText(p.Url),
            };
        }

        /// <summary>
        /// Label tokens are resolved first and the entity translator runs on that result; the
        /// dropdown URL goes through the same two steps as the title.
        /// </summary>
        private string GetTranslatedText(string label)
        {
            return this._entityTranslator.Translate(this._labelTranslator.TranslateLabels(label));
        }
    }

}
