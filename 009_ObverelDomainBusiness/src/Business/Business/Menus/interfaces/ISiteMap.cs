/*
 * Declares synchronous access to site pages, link groups, settings-menu link group IDs and the
 * user dropdown group.
 */
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Menus.interfaces;

public interface ISiteMap
{
    IList<Page> GetSiteMap();

    IList<LinkGroup> GetLinkGroups();

    IList<LinkGroupId> GetSettingsMenuLinkGroupIds();

    LinkGroup GetUserDropdownLinkGroup();
}
