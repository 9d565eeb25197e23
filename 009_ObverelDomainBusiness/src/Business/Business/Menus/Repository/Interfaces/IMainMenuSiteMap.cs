using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Menus.Repository.Interfaces;

public interface IMainMenuSiteMap
{
    /// <summary>
    /// The Main Menu is broken into Issue Categories, and Features.
    /// They each have different requirements and are obtained in different ways.
    /// This method is the issue category links of the main menu
    /// </summary>
    IEnumerable<LinkGroup> IssueLinks();

    /// <summary>
    /// The Main Menu is broken into Issue Categories, and Features.
    /// They each have different requirements and are obtained in different ways.
    /// This method is the features links of the main menu
    /// </summary>
    IEnumerable<LinkGroup> FeatureLinks();
}
