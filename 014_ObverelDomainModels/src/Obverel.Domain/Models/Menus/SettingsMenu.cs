/*
 * Models the settings menu as sections holding options. Each option is tied to a PageId, with
 * text, a URL and enabled, can-enable and authorized flags. Both lists start empty, so a new menu
 * or section can be filled without null checks.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Menus
{
    public class SettingsMenu
    {
        public IList<SettingsMenuSection> Sections { get; set; } = new List<SettingsMenuSection>();
    }

    public class SettingsMenuOption
    {
        public PageId PageId { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
        public bool IsEnabled { get; set; }
        public bool CanEnable { get; set; }
        public bool IsAuthorized { get; set; }
    }

    public class SettingsMenuSection
    {
        public string Icon { get; set; }
        public string Header { get; set; }
        public IList<SettingsMenuOption> Options { get; set; } = new List<SettingsMenuOption>();
    }
}
