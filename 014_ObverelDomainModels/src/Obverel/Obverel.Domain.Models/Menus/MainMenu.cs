/*
 * Models the main menu as a logo, a submit button, a list of option links and a separate custom
 * list, where each option link can carry its own sub-menu links. Every collection starts empty, so
 * callers can enumerate it without a null check.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Menus
{
    public class MainMenu
    {
        public Logo Logo { get; set; }
        public MainMenuLink SubmitButton { get; set; }
        public IEnumerable<MainMenuLink> Options { get; set; } = new List<MainMenuLink>();
        public IEnumerable<SubMenuLink> Custom { get; set; } = new List<SubMenuLink>();
    }
    public class MainMenuLink
    {
        public string Url { get; set; }
        public string Text { get; set; }
        public double Order { get; set; }
        public string Icon { get; set; }
        public string Action { get; set; }
        /// <summary>
        /// Gives the enum name of StatusId as text, so a new link reports "Available".
        /// </summary>
        public string Status => StatusId.ToString();
        public IEnumerable<SubMenuLink> SubMenuLinks { get; set; } = new List<SubMenuLink>();
        public MenuStatus StatusId { get; set; } = MenuStatus.Available;

        /// <summary>
        /// Formats the link as text then URL, e.g. "Home - /home"; string.Concat treats a null part
        /// as empty, so a link with no URL gives "Home - ".
        /// </summary>
        public override string ToString()
        {
            return string.Concat(Text," - ",Url);
        }
    }


}
