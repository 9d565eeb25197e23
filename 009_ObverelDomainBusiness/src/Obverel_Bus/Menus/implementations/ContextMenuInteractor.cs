/*
 * Builds the context menu for one site-map page, for one user and optionally one entity. The menu
 * has a middle area of link-group sections, an optional top section and an optional bottom
 * section. GetContextMenu checks the page and the user first. It then hands each section's page-id
 * list to GetLinksForSection, which joins the ids against the site map, sorts by translated title
 * when asked, and keeps only links whose claims the user passes. Label translations, and entity
 * translations on entity pages, are set up before anything is built, because every Translate call
 * depends on them.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Menus.interfaces;
using Obverel.Domain.Business.Translation.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.Models.Menus;
using Obverel.Domain.Models.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Menus
{
    public class ContextMenuInteractor : IContextMenuInteractor
    {
        private readonly ISiteMap _siteMap;
        private readonly ILabelTranslator _labelTranslator;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
        private readonly IEntityTranslator _entityTranslator;
        public ContextMenuInteractor(ISiteMap siteMap,
            ILabelTranslator labelTranslator,
            IClaimsAuthorizer claimsAuthorizer,
            IEntityClaimsAuthorizer entityClaimsAuthorizer,
            IEntityTranslator entityTranslator
            )
        {
            _siteMap = siteMap;
            _labelTranslator = labelTranslator;
            _claimsAuthorizer = claimsAuthorizer;
            _entityClaimsAuthorizer = entityClaimsAuthorizer;
            _entityTranslator = entityTranslator;
        }

        /// <summary>
        /// Returns an empty ContextMenu in four cases: the page id does not parse as a PageId
        /// (case-insensitively), the user is null or has a blank Id, no site-map page has that id,
        /// or the user fails the page's own claims.
        /// </summary>
        public async Task<ContextMenu> GetContextMenu(string pageId, string entityId, IUserIds user)
        {
            // Runs before any check, so it runs even when the method returns an empty menu.
            // Translate relies on this setup having been done.
            await _labelTranslator.SetupTranslations();
            if(Enum.TryParse(pageId, true, out PageId parsedPageId) && user != null && !String.IsNullOrWhiteSpace(user.Id))
            {
                var pages = _siteMap.GetSiteMap();
                var sourceLinkGroups = _siteMap.GetLinkGroups();
                // SingleOrDefault throws if the site map holds two pages with the same id.
                var page = pages.SingleOrDefault(p => p.Id == parsedPageId);
                if(page != null && await DoesUserHaveClaim(page.EntityType, page.RequiredClaim, page.RequiredEntityClaim, entityId, user))
                {
                    if(page.EntityType != null)
                    {
                        // This must come before the menu is built, because Translate applies the
                        // entity translator whenever the page has an entity type.
                        await _entityTranslator.SetupTranslation(entityId, (EntityType) page.EntityType);
                    }
                    
                    var contextMenu = new ContextMenu()
                    {
                        Middle = new MiddleArea()
                        {
                            Title = Translate(page.MiddleHeader ?? "", page.EntityType),
                            Sections = await GetSectionsForPage(page, pages, entityId, user, sourceLinkGroups)
                        }
                    };

                    // A null TopLinks counts as empty. Top links keep their list order and are
                    // never sorted by text.
                    if((page.TopLinks ?? new List<PageId>()).Count > 0)
                    {
                        contextMenu.Top = new ContextMenuSection()
                        {
                            Header = Translate(page.TopHeader ?? "", page.EntityType),
                            Links = await GetLinksForSection(page, pages, entityId, user, page.TopLinks, false)
                        };
                    }

                    if(page.BottomSection != null)
                    {
                        // First throws InvalidOperationException when no link group has the page's
                        // BottomSection id. Middle sections instead drop ids they cannot match.
                        var bottomSection = sourceLinkGroups.First(slg => slg.Id == page.BottomSection);
                        contextMenu.Bottom = new ContextMenuSection()
                        {
                            Header = Translate(bottomSection.Header ?? "", page.EntityType),
                            Links = await GetLinksForSection(page, pages, entityId, user, bottomSection.Pages, bottomSection.ShouldOrderLinksByText)
                        };
                    }

                    return contextMenu;
                }
            }

            return new ContextMenu();
        }

        /// <summary>
        /// Null, empty or whitespace input comes back unchanged. On entity pages, labels are
        /// replaced first and the entity translator then runs on that output.
        /// </summary>
        private string Translate(string input, EntityType? entityType)
        {
            if(string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            if(entityType != null)
            {
                return _entityTranslator.Translate(_labelTranslator.TranslateLabels(input));
            }

            return _labelTranslator.TranslateLabels(input);
        }

        /// <summary>
        /// A null claim passes the general check. The entity check runs only after the general
        /// check passes, and only when both the entity type and the entity claim are set. So an
        /// entity claim on a page without an entity type is not checked at all.
        /// </summary>
        private async Task<bool> DoesUserHaveClaim(EntityType? entityType, Models.Authorization.AuthorizationClaim? claim, Models.Authorization.EntityClaim? entityClaim, string entityId, IUserIds user)
        {
            var result = claim == null || await _claimsAuthorizer.Authorize((Models.Authorization.AuthorizationClaim)claim, user);
            if(result)
            {
                result = entityType == null || entityClaim == null || await _entityClaimsAuthorizer.Authorize((EntityType) entityType, (Models.Authorization.EntityClaim) entityClaim, entityId, user);
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list when the page or its MiddleSections is null.
        /// </summary>
        private async Task<IList<ContextMenuSection>> GetSectionsForPage(Page page, IList<Page> allPages, string entityId, IUserIds user, IList<LinkGroup> sourceLinkGroups)
        {
            if(page?.MiddleSections == null)
            {
                return new List<ContextMenuSection>();
            }

            // The Join keeps only link groups whose Id appears in MiddleSections, and a repeated
            // id yields that section twice. Order is the id's position in MiddleSections, not in
            // the link-group list. For example, MiddleSections [B, A, C] with current section C
            // comes out as C, B, A after the final filter and sort.
            var sections = sourceLinkGroups.Join(page.MiddleSections.Select((s, i) => new { sectionId = s, index = i }), section => section.Id, section => section.sectionId, (section, sectionId) => new { section, Order = sectionId.index });
            var sectionList = new List<ContextMenuSection>();
            foreach(var lg in sections)
            {
                sectionList.Add(new ContextMenuSection()
                {
                    Header = Translate(lg.section.Header, page.EntityType),
                    Links = await GetLinksForSection(page, allPages, entityId, user, lg.section.Pages, lg.section.ShouldOrderLinksByText),
                    Order = lg.Order,
                    IsCurrentSection = page.CurrentSection == lg.section.Id
                });
            }

            // Filter out the sections that don't have any links (and put the current section first)
            return sectionList.Where(ms => ms.Links.Any()).OrderByDescending(ms => ms.IsCurrentSection).ThenBy(ms => ms.Order).ToList();
        }

        /// <summary>
        /// Ordering happens before claim filtering. A link's Order is therefore its position among
        /// all the section's pages, and links that get filtered out leave gaps in the numbering.
        /// </summary>
        private async Task<IList<ContextMenuLink>> GetLinksForSection(Page currentPage, IEnumerable<Page> allPages, string entityId, IUserIds user, IList<PageId> sectionPages, bool shouldOrder)
        {
            var links = GetOrderedLinks(currentPage, allPages, sectionPages, shouldOrder);
            return await GetFilteredAndFormattedMenuLinks(currentPage, entityId, user, links);
        }

        /// <summary>
        /// Claims are checked one link at a time, pairing the linked page's required claims with
        /// the current page's entity type and entityId. Only PostData values are translated; keys
        /// stay as they are. Action is the name of the LinkAction value, or null if the value is
        /// not a defined member. IsCurrentLocation marks the link that points at the current page.
        /// </summary>
        private async Task<IList<ContextMenuLink>> GetFilteredAndFormattedMenuLinks(Page currentPage, string entityId, IUserIds user, IEnumerable<(Page, int, string)> links)
        {
            var menuLinks = new List<ContextMenuLink>();
            foreach(var link in links)
            {
                if(await DoesUserHaveClaim(currentPage.EntityType, link.Item1.RequiredClaim, link.Item1.RequiredEntityClaim, entityId, user))
                {
                    menuLinks.Add(new ContextMenuLink()
                    {
                        Text = Translate(link.Item1.Title, currentPage.EntityType),
                        Url = Translate(link.Item1.Url, currentPage.EntityType),
                        SuccessUrl = Translate(link.Item1.SuccessUrl, currentPage.EntityType),
                        PostData = link.Item1.PostData?.Keys.ToDictionary(k => k, k => Translate(link.Item1.PostData[k], currentPage.EntityType)),
                        Order = link.Item2,
                        OnDeleteText = Translate(link.Item1.OnDeleteText, currentPage.EntityType),
                        Action = Enum.GetName(typeof(LinkAction), link.Item1.Action),
                        IsCurrentLocation = link.Item1.Id == currentPage.Id,
                        FailureText = Translate(link.Item1.FailureText, currentPage.EntityType),
                        PageId = link.Item1.Id
                    });
                }
            }

            return menuLinks;
        }

        /// <summary>
        /// Page ids that are missing from the site map are dropped by the Join. Without
        /// shouldOrder, Order is the id's index in sectionPages. With it, links are sorted by
        /// translated title and renumbered from 0: titles Zeta (index 0) and Alpha (index 1) become
        /// Alpha 0 and Zeta 1. The result is lazy, so the Join and Translate only run when the
        /// caller enumerates it.
        /// </summary>
        private IEnumerable<(Page, int, string)> GetOrderedLinks(Page currentPage, IEnumerable<Page> allPages, IList<PageId> sectionPages, bool shouldOrder)
        {
            var links = sectionPages.Select((p, index) => new { Id = p, Order = index }).Join(allPages, pageId => pageId.Id, page => page.Id, (pageId, page) => (page, pageId.Order, Translate(page.Title, currentPage.EntityType)));
            return shouldOrder ? links.OrderBy(page => page.Item3).Select((page, order) => (page.page, order, page.Item3)) : links;
        }
    }
}
