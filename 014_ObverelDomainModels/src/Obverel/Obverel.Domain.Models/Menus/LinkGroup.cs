/*
 * Names a group of pages by id under a header, with a switch for ordering links by their text; the
 * icon defaults to an empty string rather than null.
 */
using System.Collections.Generic;
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Models.Menus
{
    public class LinkGroup
    {
        public LinkGroupId Id { get; set; }
        public string Header { get; set; }
        public IList<PageId> Pages { get; set; }
        public bool ShouldOrderLinksByText { get; set; }
        public string Icon { get; set; } = ""; 
    }
}
