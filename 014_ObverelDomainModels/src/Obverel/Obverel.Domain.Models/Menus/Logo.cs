/*
 * Pairs a file name with a URL for a logo.
 */
namespace Obverel.Domain.Models.Menus
{
    public class Logo
    {
        public string Filename { get; set; }

        public string Url { get; set; }
    }
}
