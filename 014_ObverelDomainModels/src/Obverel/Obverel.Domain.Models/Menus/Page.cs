using System;
using System.Collections.Generic;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Menus;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Models.Menus
{
    /// <summary>
    /// Pages are how we display individual pages in the Settings menu.
    /// </summary>
    public class Page
    {
        public PageId Id { get; set; }

        public string Title { get; set; }

        public string TopHeader { get; set; }

        /// <summary>
        /// Top links are for a section of links that are not in any group and are placed before the other sections.
        /// </summary>
        public IList<PageId> TopLinks { get; set; }

        /// <summary>
        /// MiddleSections starts empty, but TopLinks and PostData have no initialiser and stay null
        /// until set.
        /// </summary>
        public IList<LinkGroupId> MiddleSections { get; set; } = new List<LinkGroupId>();

        public string MiddleHeader { get; set; }

        /// <summary>
        /// The URL for this page
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// If this is not null, the current user must have the required authorization claim to
        /// view this page in the settings menu.
        /// </summary>
        public AuthorizationClaim? RequiredClaim { get; set; }

        /// <summary>
        /// RequiredEntityClaim and EntityType are nullable, so a page may set neither.
        /// </summary>
        public EntityClaim? RequiredEntityClaim { get; set; }

        public EntityType? EntityType { get; set; }

        public string OnDeleteText { get; set; }

        /// <summary>
        /// Action is the LinkAction enum here, while ContextMenuLink.Action is a plain string.
        /// </summary>
        public LinkAction Action { get; set; }

        public bool HideInSettingsMenuIfUnavailable { get; set; }

        /// <summary>
        /// This and the two section ids below are nullable, so a page may set none of them.
        /// </summary>
        public PageId? OverridesPageWhenAvailableInSettingsMenu { get; set; }

        public LinkGroupId? CurrentSection { get; set; }

        public LinkGroupId? BottomSection { get; set; }

        /// <summary>
        /// The key is the name of the field and the value is the value of the field
        /// </summary>
        public IDictionary<string, string> PostData { get; set; }

        public string SuccessUrl { get; set; }

        public string FailureText { get; set; }

        public Icon Icon { get; set; }
    }
}
