/*
 * Builds a user's settings menu from the site map. The configured settings link-group ids are
 * joined to their link groups, and each group's pages become options. The claims authorizer sets
 * each option's enabled, can-enable and permission flags. Groups left with no options are dropped.
 * Options whose page is overridden by another usable option are then removed from every section.
 * Label translations are set up before any text is translated, and if no option is usable the
 * caller gets a fresh, empty menu instead.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Menus.interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Menus
{
    public class SettingsMenuInteractor : ISettingsMenuInteractor
    {
        private readonly ISiteMap _siteMap;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILabelTranslator _labelTranslator;
        private readonly IFeatureSettingLinks _featureSettingLinks;

        public SettingsMenuInteractor(ISiteMap siteMap, IClaimsAuthorizer claimsAuthorizer, ILabelTranslator labelTranslator, IFeatureSettingLinks featureSettingLinks)
        {
            this._siteMap = siteMap ?? throw new ArgumentNullException(nameof(siteMap));
            this._claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
            this._labelTranslator = labelTranslator ?? throw new ArgumentNullException(nameof(labelTranslator));
            this._featureSettingLinks = featureSettingLinks;
        }
        public async Task<SettingsMenu> GetSettingsMenu(string userId)
        {
            // Awaited first so that every TranslateLabels call made while building sections comes
            // after translation setup.
            await this._labelTranslator.SetupTranslations();
            // Join keeps the order of the settings link-group ids and yields one group per
            // matching id, so an id listed twice gives that group twice. ToList materializes the
            // pairs, but each Pages query stays deferred and rescans the site map whenever it is
            // enumerated.
            var SettingsMenuJoins = this._siteMap.GetSettingsMenuLinkGroupIds().Join(
                    this._siteMap.GetLinkGroups(),
                    linkGroupId => linkGroupId,
                    linkGroup => linkGroup.Id,
                    (linkGroupId, linkGroup) => linkGroup)
                .Select(
                    linkGroup => new
                    {
                        LinkGroup = linkGroup,
                        Pages = this._siteMap.GetSiteMap().Where(page => linkGroup.Pages.Contains(page.Id))
                    }
                )
                .ToList();

            var linkGroups = SettingsMenuJoins.Select(lap => lap.LinkGroup);
            // Distinct drops pages shared by several groups; this sequence is the lookup source
            // for every page id that is later resolved with First.
            var pages = SettingsMenuJoins.SelectMany(lap => lap.Pages).Distinct();

            var settingsMenu = new SettingsMenu
            {
                Sections = await this.GetSectionsForSettingsMenu(linkGroups, pages, userId)
            };

            // The built menu is returned only if at least one option across all sections is
            // usable.
            if (this.DoesSettingsMenuContainAnyActiveOptions(settingsMenu.Sections.SelectMany(s => s.Options)))
            {
                return settingsMenu;

            }

            return new SettingsMenu();
        }
        private bool DoesSettingsMenuContainAnyActiveOptions(IEnumerable<SettingsMenuOption> options)
        {
            // && binds tighter than ||, so an option counts when it is enabled and authorized, or
            // when it is disabled but can be enabled. For example, IsEnabled false and CanEnable
            // true counts even if IsAuthorized is false.
            return options.Any(l => l.IsEnabled && l.IsAuthorized
                || !l.IsEnabled && l.CanEnable);
        }
        private async Task<IList<SettingsMenuSection>> GetSectionsForSettingsMenu(IEnumerable<LinkGroup> linkGroups, IEnumerable<Page> pages, string userId)
        {
            var sections = new List<SettingsMenuSection>();

            foreach (var linkGroup in linkGroups)
            {
                IList<SettingsMenuOption> options = await this.GetOptionsForSettingsMenuSection(linkGroup, pages, userId);

                // A group whose pages were all hidden produces no section. This check runs before
                // override removal, so a section emptied by that step is still kept.
                if (options.Count > 0)
                {
                    sections.Add(new SettingsMenuSection
                    {
                        Icon = linkGroup.Icon,
                        Header = this._labelTranslator.TranslateLabels(linkGroup.Header),
                        Options = options
                    });
                }
            }

            // Runs after all sections exist, because a qualifying option in one section can remove
            // options from any other section.
            this.removeOverriddenOptionsFromSections(sections, pages);

            return sections;
        }

        private void removeOverriddenOptionsFromSections(IList<SettingsMenuSection> sections, IEnumerable<Page> pages)
        {
            // Copied into a list so the loop below enumerates a snapshot while the section option
            // lists are being modified.
            var options = sections.SelectMany(s => s.Options).ToList();
            // First throws if an option's page id is missing from pages. An option qualifies as an
            // overrider only when its page names a page to override, the user is authorized, and
            // the feature is enabled or can be enabled.
            var availableOptionsThatOverride = options.Select(
                o =>
                {
                    return new
                    {
                        Option = o,
                        OverridesPageWhenAvailableInSettingsMenu = pages.First(p => p.Id == o.PageId).OverridesPageWhenAvailableInSettingsMenu
                    };

                }).Where(op => op.OverridesPageWhenAvailableInSettingsMenu != null && op.Option.IsAuthorized && (op.Option.IsEnabled || op.Option.CanEnable));

            // Every option whose page is named as overridden by a qualifying option is removed
            // from every section. For example, if page A overrides page B and A's option is
            // authorized and enabled, B's option disappears wherever it appears. The overrider
            // query is deferred and is re-evaluated for each option tested.
            foreach (SettingsMenuOption o in options.Where(o => availableOptionsThatOverride.Any(aop => aop.OverridesPageWhenAvailableInSettingsMenu == o.PageId)))
            {
                foreach (var s in sections)
                {
                    s.Options.Remove(o);
                }
            }
        }

        private async Task<IList<SettingsMenuOption>> GetOptionsForSettingsMenuSection(LinkGroup linkGroup, IEnumerable<Page> pages, string userId)
        {
            var options = new List<SettingsMenuOption>();

            // Options keep the order of the group's page ids; First throws if an id has no
            // matching page.
            foreach (PageId pageId in linkGroup.Pages)
            {
                SettingsMenuOption option = await this.GenerateSettingMenuOption(userId, pages.First(p => p.Id == pageId));

                if (option != null)
                {
                    options.Add(option);
                }
            }

            return options;
        }
        private async Task<SettingsMenuOption> GenerateSettingMenuOption(string userId, Page page)
        {

            // A page with no required claim counts as enabled and permitted, while canEnable is
            // still requested from the authorizer with the empty claim.
            bool isEnabled = !page.RequiredClaim.HasValue || await this._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(page.RequiredClaim.Value);

            bool canEnable = await this._claimsAuthorizer.IsUserAuthorizedToEnableFeature(userId, page.RequiredClaim);

            bool hasPermission = !page.RequiredClaim.HasValue || await this._claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim((AuthorizationClaim)page.RequiredClaim, userId);

            // A page flagged to hide is dropped when the user lacks permission, or when the
            // feature is off and the user cannot turn it on. Otherwise the option is returned with
            // its flags, so a disabled or unauthorized option can still be shown.
            if (page.HideInSettingsMenuIfUnavailable)
            {
                if (!hasPermission || (!isEnabled && !canEnable))
                {
                    return null;
                }
            }

            return new SettingsMenuOption
            {
                PageId = page.Id,
                Text = this._labelTranslator.TranslateLabels(page.Title),
                Url = !isEnabled && canEnable
                            ? this.GetDisabledUrlForPage(page)
                            : page.Url,
                IsEnabled = isEnabled,
                CanEnable = canEnable,
                IsAuthorized = hasPermission,
            };
        }

        private string GetDisabledUrlForPage(Page page)
        {
            if (!page.RequiredClaim.HasValue)
            {
                return "";
            }
            return this._featureSettingLinks.GetSettingLinkForClaim((AuthorizationClaim)page.RequiredClaim);
        }
    }
}
