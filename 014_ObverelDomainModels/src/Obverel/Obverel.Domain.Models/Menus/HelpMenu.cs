/*
 * Holds a version string and a site id for the help menu.
 */
namespace Obverel.Domain.Models.Menus
{
    public class HelpMenu
    {
        public string Version { get; set; }

        public string SiteId { get; set; }
    }
}
