/*
 * Holds the text and target URL of one user dropdown entry.
 */
namespace Obverel.Domain.Models.Menus
{
    public class UserDropdownOption
    {
        public string Text { get; set; }
        public string Url { get; set; }
    }
}
