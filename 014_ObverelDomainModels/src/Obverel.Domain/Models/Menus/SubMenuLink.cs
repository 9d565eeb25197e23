/*
 * Describes one submenu link with URL, text, order, action and status.
 */
namespace Obverel.Domain.Models.Menus
{
    public class SubMenuLink
    {
        public string Url { get; set; }
        public string Text { get; set; }
        public double Order { get; set; }
        public string Action { get; set; }
        /// <summary>
        /// Computed on each read as the enum name of StatusId, so a new link reports Available.
        /// </summary>
        public string Status => StatusId.ToString();
        public MenuStatus StatusId { get; set; } = MenuStatus.Available;
    }
}
