/*
 * Carries what the title bar shows: logo, title, user name, dropdown options, version strings,
 * session id and flags for help, support links, CSRF prevention and the guide.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Menus
{
    public class TitleBar
    {
        public Logo Logo { get; set; }
        public string Title { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Not initialized here, so Options is null until set.
        /// </summary>
        public IEnumerable<UserDropdownOption> Options { get; set; }
        public bool IsOnlineHelpEnabled { get; set; }
        public bool IsPreventCsrfEnabled { get; set; }
        public string ProductVersion { get; set; }
        public string FullVersion { get; set; }
        public bool ShouldShowSupportLinks { get; set; }
        public string ApplicationUrl { get; set; }
        public bool CanSubmitAgentRequest { get; set; }
        public string UniqueSessionId { get; set; }
        public bool ShouldShowGuide { get; set; }
    }
}
