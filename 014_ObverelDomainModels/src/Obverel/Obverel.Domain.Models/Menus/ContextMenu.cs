/*
 * Describes a context menu as three stacked parts: a top section, a titled middle area holding any
 * number of sections, and a bottom section.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Menus
{

    public class MiddleArea
    {
        public string Title { get; set; }
        public IEnumerable<ContextMenuSection> Sections { get; set; }
    }

    public class ContextMenu
    {
        public ContextMenuSection Top { get; set; }

        public MiddleArea Middle { get; set; }

        public ContextMenuSection Bottom { get; set; }
    }

}
