/*
 * Builds a user's main navigation menu: top-level options with their sub-links, custom links, a
 * logo and an optional submit footer link. GetMainMenuItems loads label translations first and
 * then builds each part one after another. Each site-map page gets its status from
 * GetStatusForPage, which combines licensing, feature enablement, user permissions and settings
 * access reported by the claims authorizer. Links that need a license upgrade have their URL
 * blanked. Locked pages point to the feature setting link for their claim instead of the page URL.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Menus.interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Models.Menus;
using Obverel.Domain.DataAccess.Repository.Menus.interfaces;
using Obverel.Domain.Models.Menus;
using Obverel.Domain.Business.Menus.Repository.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using System.Linq.Expressions;
using Obverel.Domain.Models.Authorization;

namespace Obverel.Domain.Business.Menus
{
    public class MainMenuInteractor : IMainMenuInteractor
    {
        private readonly ISiteMap _siteMap;
        private readonly ILabelTranslator _labelTranslator;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IHomeMenuInteractor _homeMenuInteractor;
        private readonly ILogoInteractor _logoInteractor;
        private readonly IMenuItemRepository _menuItemRepository;
        private readonly IMainMenuSiteMap _mainMenuSiteMap;
        private readonly IFeatureSettingLinks _featureSettingLinks;
        private readonly ISettingsMenuInteractor _settingsMenuInteractor;

        public MainMenuInteractor(
            ISiteMap siteMap,
            ILabelTranslator labelTranslator,
            IClaimsAuthorizer claimsAuthorizer,
            IHomeMenuInteractor homeMenuInteractor,
            ILogoInteractor logoInteractor,
            IMenuItemRepository menuItemRepository,
            IMainMenuSiteMap mainMenuSiteMap,
            IFeatureSettingLinks featureSettingLinks,
            ISettingsMenuInteractor settingsMenuInteractor)
        {
            _siteMap = siteMap;
            _labelTranslator = labelTranslator;
            _claimsAuthorizer = claimsAuthorizer;
            _homeMenuInteractor = homeMenuInteractor;
            _logoInteractor = logoInteractor;
            _menuItemRepository = menuItemRepository;
            _mainMenuSiteMap = mainMenuSiteMap;
            _featureSettingLinks = featureSettingLinks;
            _settingsMenuInteractor = settingsMenuInteractor;
        }

        public async Task<MainMenu> GetMainMenuItems(IUserIds user)
        {
            // Translations must be set up before any Translate call below, because every part of
            // the menu passes its labels through the translator.
            await _labelTranslator.SetupTranslations();
            // Options and Custom are sorted separately, each by Order and then by Text. Custom
            // orders start at 1000.
            var menuItems = new MainMenu
            {
                Options = (await GetMenuOptions(user)).OrderBy(m => m.Order).ThenBy(m => m.Text),
                Custom = (await GetCustomMenuItems(user.Id)).OrderBy(m => m.Order).ThenBy(m => m.Text),
                Logo = await _logoInteractor.GetMainMenuLogoFilenameAndUrlForUser(user.Id),
                SubmitButton = await GetFooter(user)
            };

            return menuItems;
        }

        private async Task<MainMenuLink?> GetFooter(IUserIds user)
        {
            // SingleOrDefault throws if the site map holds more than one Submit page. A Submit
            // page without a RequiredClaim is shown to every user.
            var submitPage = _siteMap.GetSiteMap().SingleOrDefault(p => p.Id == PageId.Submit);
            if (submitPage == null || (submitPage.RequiredClaim != null && !await _claimsAuthorizer.Authorize(submitPage.RequiredClaim.Value,user)))
            {
                return null;
            }
            return new MainMenuLink()
            {
                Text = Translate(submitPage.Title),
                Url = submitPage.Url
            };
        }

        private async Task<IEnumerable<SubMenuLink>> GetCustomMenuItems(string initiatingUserId)
        {
            // Custom links are returned only to users holding this claim; everyone else gets an
            // empty collection. The same claim gates the Home link in GetMenuOptions.
            if (!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.AddIssueDirectlyToActiveIssueList, initiatingUserId))
            {
                return [];
            }

            // Inactive items are dropped, and each order is offset by 1000, so a DisplayOrder of 5
            // becomes 1005.
            return (await _menuItemRepository.GetCustomMenuItems(initiatingUserId))
                .Where(mo => mo.Active)
                .Select(mo => new SubMenuLink
                {
                    Text = mo.MenuLabel,
                    Url = mo.MenuUrl,
                    Order = 1000 + mo.DisplayOrder,
                    StatusId = MenuStatus.Enabled
                });
        }

        private async Task<IEnumerable<MainMenuLink>> GetMenuOptions(IUserIds user)
        {
            var mainMenuLinks = new List<MainMenuLink>();

            if (await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.AddIssueDirectlyToActiveIssueList, user.Id))
            {
                // The null-forgiving operator assumes the home menu for this user always has a
                // URL.
                var homeLinkUrl = (await _homeMenuInteractor.GetForUser(user.Id)).Url!;
                mainMenuLinks.Add(new MainMenuLink()
                {
                    Text = "Home",
                    Url = homeLinkUrl,
                    Order = 1,
                    Icon = Icon.home.ToString(),
                    StatusId = MenuStatus.Enabled
                });
            }

            // ToList makes the statuses, which need awaited calls, get computed once before they
            // are checked and reused below.
            var issueLinkGroups = (await ConvertLinkGroupsToSubMenuItems(user, _mainMenuSiteMap.IssueLinks())).ToList();
            // The issues group appears only if none of its sub-links is Hidden. Its status is the
            // lowest StatusId among them, so it depends on how MenuStatus values are numbered.
            if (issueLinkGroups.All(s => s.StatusId != MenuStatus.Hidden))
            {
                mainMenuLinks.Add(new MainMenuLink()
                {
                    Text = Translate("{custom.issue.label.plural}"),
                    Url = "",
                    Order = 2,
                    Icon = Icon.issue.ToString(),
                    SubMenuLinks = issueLinkGroups,
                    StatusId = issueLinkGroups.Min(s => s.StatusId)
                });
            }

            // Feature links take orders from 3 upward, after Home (1) and the issues group (2).
            mainMenuLinks.AddRange(await GetMenuLinks(user, _mainMenuSiteMap.FeatureLinks()));

            return mainMenuLinks.Select(FilterOutUrlFromDisabledLinks);
        }

        /// <summary>
        /// Changes the passed link in place and returns the same instance. Both license-upgrade
        /// statuses lose their URL so that the entry can't be followed.
        /// </summary>
        private static MainMenuLink FilterOutUrlFromDisabledLinks(MainMenuLink ml)
        {
            if (ml.StatusId == MenuStatus.RequiresLicenseUpgrade || ml.StatusId == MenuStatus.RequiresLicenseUpgradeLocked)
            {
                ml.Url = "";
            }

            return ml;
        }

        private async Task<IEnumerable<SubMenuLink>> ConvertLinkGroupsToSubMenuItems(IUserIds user, IEnumerable<LinkGroup> links)
        {
            var siteMap = _siteMap.GetSiteMap();
            // The counter is captured by the lambda and goes up once per page as ToList runs, so
            // the first page gets 1. The result is later re-sorted by Text anyway.
            var order = 1;
            var siteMapPageAndSubMenuLinks = links
                .SelectMany(group => group.Pages.Select(pageId =>
                {
                    // A page id that is missing from the site map gives a null page, and the link
                    // is marked Hidden in the loop below. Text comes from the group header, so all
                    // links of one group share it.
                    var page = siteMap.SingleOrDefault(p => p.Id == pageId);
                    return (Page: page, Link: new SubMenuLink
                    {
                        Text = Translate(group.Header),
                        Url = Translate(page?.Url)!,
                        Order = order++,
                        StatusId = MenuStatus.Enabled,
                    });
                }))
                .ToList();

            // Statuses are filled in here, not inside the Select, because the status lookup is
            // asynchronous.
            foreach (var (page, link) in siteMapPageAndSubMenuLinks)
            {
                link.StatusId = page is null ? MenuStatus.Hidden : await GetStatusForPage(user, page);
            }

            return siteMapPageAndSubMenuLinks.Select(t => t.Link).OrderBy(lg => lg.Text);
        }

        private async Task<IEnumerable<MainMenuLink>> GetMenuLinks(IUserIds user, IEnumerable<LinkGroup> sectionItems, int orderAdjust = 0)
        {
            var mainMenuLinks = new List<MainMenuLink>();

            var settingsMenu = await _settingsMenuInteractor.GetSettingsMenu(user.Id);
            // When the user's settings menu has no sections, items whose Icon matches one of these
            // names are dropped unless they are usable.
            var optionsToExclude = settingsMenu.Sections.Count == 0 ? new[] {
                "Entities",
                "Automation",
                "AssetManagement",
                "Surveys",
                "Billing"
            } : [];

            foreach (var menuItem in sectionItems)
            {
                MainMenuLink? menuLink;
                if (menuItem.Pages.Count == 1)
                {
                    // this item does not have sub-items and should not show up as an expandable menu header.
                    menuLink = await GetSingleItemMenuLink(user, menuItem, (mainMenuLinks.Count + 1 + orderAdjust));
                    // A single-page item is kept if it is Enabled or its Icon is not excluded. For
                    // example, with no settings sections, a Locked item with Icon "Billing" is
                    // dropped.
                    if (menuLink is not null && (menuLink.StatusId == MenuStatus.Enabled || optionsToExclude.All(o => o != menuLink.Icon)))
                        mainMenuLinks.Add(menuLink);
                }
                else
                {
                    // The order is the number of links added so far plus 1 plus orderAdjust, and
                    // the called method adds 2. The first link gets 3, and skipped items use up no
                    // order number.
                    menuLink = await GetMenuLinkWithSubMenu(user, menuItem, (mainMenuLinks.Count + 1 + orderAdjust));
                    // A group is skipped only when its Icon is excluded and none of its sub-links
                    // is Enabled.
                    if (!optionsToExclude.All(o => o != menuLink.Icon) && !menuLink.SubMenuLinks.Any(s => s.StatusId == MenuStatus.Enabled))
                    {
                        continue;
                    }
                    mainMenuLinks.Add(menuLink);
                }
            }

            // Hidden links are removed only here, so they still counted toward the order numbers
            // of the links added after them.
            return mainMenuLinks.Where(m => m is not null && m.StatusId != MenuStatus.Hidden)
                .Select(m => FilterOutUrlFromDisabledLinks(m!));
        }

        private async Task<MainMenuLink?> GetMenuLinkWithSubMenu(IUserIds user, LinkGroup menuItem, double order)
        {
            // The header's status is the minimum over all sub-links, hidden ones included, but
            // only the visible sub-links are listed. No Url is set on the header.
            var subLinks = await GetSubMenuLinks(user, menuItem.Pages);

            return new MainMenuLink()
            {
                Text = Translate(menuItem.Header),
                Icon = menuItem.Icon,
                Order = order + 2,
                SubMenuLinks = subLinks.Where(s => s.StatusId != MenuStatus.Hidden).OrderBy(l => l.Text),
                StatusId = subLinks.Min(s => s.StatusId)
            };
        }

        private async Task<MainMenuLink?> GetSingleItemMenuLink(IUserIds user, LinkGroup group, double order)
        {
            // Only the group's first page is looked up. If it is not in the site map, the caller
            // skips the group.
            var pageItem = _siteMap.GetSiteMap().SingleOrDefault(p => p.Id == group.Pages.FirstOrDefault());
            if (pageItem is null)
            {
                return null;
            }

            var status = await GetStatusForPage(user, pageItem);

            return new MainMenuLink()
            {
                Text = Translate(group.Header),
                Url = status == MenuStatus.Locked ? GetDisabledUrlForPage(pageItem) : Translate(pageItem.Url),
                Order = order + 2,
                Icon = group.Icon,
                SubMenuLinks = [],
                Action = Enum.GetName(typeof(LinkAction), pageItem.Action),
                StatusId = status,
            };
        }

        private async Task<IList<SubMenuLink>> GetSubMenuLinks(IUserIds user, IEnumerable<PageId> pages)
        {
            // Pairs each page id with its position. The Join drops ids not found in the site map,
            // and ordering by index restores the group's own sequence.
            var pageIds = pages.Select((pageId, index) => (pageId, index));
            var orderedPages = _siteMap.GetSiteMap()
                .Join(pageIds, page => page.Id, g => g.pageId, (page, g) => (page, g.index))
                .OrderBy(p => p.index);
            var subMenuLinks = new List<SubMenuLink>();

            foreach (var (page, index) in orderedPages)
            {
                var status = await GetStatusForPage(user, page);
                subMenuLinks.Add(new SubMenuLink()
                {
                    Text = Translate(page.Title),
                    Url = status == MenuStatus.Locked ? GetDisabledUrlForPage(page) : Translate(page.Url),
                    Action = Enum.GetName(typeof(LinkAction), page.Action),
                    Order = index + 2,
                    StatusId = status,
                });
            }

            return subMenuLinks;
        }

        /// <summary>
        /// Pages without a RequiredClaim are always Enabled. Otherwise all five checks run before
        /// any decision is made.
        /// </summary>
        private async Task<MenuStatus> GetStatusForPage(IUserIds user, Page page)
        {
            if (page.RequiredClaim == null)
            {
                return MenuStatus.Enabled;
            }

            var isEnabled = await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(page.RequiredClaim.Value);
            var canEnable = await _claimsAuthorizer.IsUserAuthorizedToEnableFeature(user.Id, page.RequiredClaim);
            var isAuthorized = await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(page.RequiredClaim.Value, user.Id);
            var isLicensed = _claimsAuthorizer.AreFeaturesRequiredByClaimLicensed(page.RequiredClaim.Value);
            var hasFeatureSettingsRead = await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewSettings, user);

            // Pages flagged to hide disappear when any one of permission, license or enablement is
            // missing.
            if (page.HideInSettingsMenuIfUnavailable)
            {
                if (!isAuthorized || !isLicensed || !isEnabled)
                {
                    return MenuStatus.Hidden;
                }
            }
            
            // For unlicensed features, users who can view settings get the locked upgrade status,
            // and others get the plain upgrade status.
            if (!isLicensed)
            {
                return hasFeatureSettingsRead ? MenuStatus.RequiresLicenseUpgradeLocked : MenuStatus.RequiresLicenseUpgrade;
            }
            
            // A disabled feature that this user may enable becomes Locked, so its link points to
            // the feature's settings.
            if (!isEnabled && canEnable)
            {
                return MenuStatus.Locked;
            }


            // For example, a licensed feature that is disabled and that the user cannot enable
            // ends here as RequiresLicenseUpgrade, and its URL is later blanked.
            if (!isEnabled || !isAuthorized)
            {
                return MenuStatus.RequiresLicenseUpgrade;
            }

            return MenuStatus.Enabled;
        }

        private string Translate(string? input)
        {
            // Null or whitespace input gives an empty string without calling the translator.
            return !string.IsNullOrWhiteSpace(input) ? _labelTranslator.TranslateLabels(input) : string.Empty;
        }

        /// <summary>
        /// A page with no required claim gets an empty URL.
        /// </summary>
        private string GetDisabledUrlForPage(Page page) => page.RequiredClaim is null ? "" : _featureSettingLinks.GetSettingLinkForClaim(page.RequiredClaim.Value);
    }
}
