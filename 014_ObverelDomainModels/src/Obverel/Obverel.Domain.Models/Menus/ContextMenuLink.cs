using System.Collections.Generic;
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Models.Menus
{
    /// <summary>
    /// PostData has no initialiser, so it is null until set, unlike ContextMenuSection.Links.
    /// </summary>
    public class ContextMenuLink
    {
        public PageId PageId { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Order is an int here but a double on MainMenuLink, so the two do not sort on the same
        /// scale.
        /// </summary>
        public int Order { get; set; }
        public string OnDeleteText { get; set; }
        public string Action { get; set; }
        public bool IsCurrentLocation { get; set; }
        /// <summary>
        /// Post data is sent via a hidden form submit. This is consistent with many existing implementations of posting data from Obverel.Website.
        /// </summary>
        public Dictionary<string, string> PostData { get; set; }
        /// <summary>
        /// Should only be populated if <see cref="Action"/> is "post"
        /// </summary>
        public string SuccessUrl { get; set; }
        /// <summary>
        /// Should only be populated if <see cref="Action"/> is "post"
        /// </summary>
        public string FailureText { get; set; }
    }
}
