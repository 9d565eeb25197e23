/*
 * Holds the title and the left and right logos of the login title bar.
 */
namespace Obverel.Domain.Models.Menus
{
    public class LoginTitleBar
    {
        public Logo LeftLogo { get; set; }
        public Logo RightLogo { get; set; }
        public string Title { get; set; }
    }
}
