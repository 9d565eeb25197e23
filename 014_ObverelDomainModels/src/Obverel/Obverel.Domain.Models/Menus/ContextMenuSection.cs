/*
 * Groups context menu links under one header, with an order value and a flag marking the current
 * section.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Menus
{
    public class ContextMenuSection
    {
        /// <summary>
        /// Starts as an empty list, so links can be added without a null check.
        /// </summary>
        public IList<ContextMenuLink> Links { get; set; } = new List<ContextMenuLink>();
        public string Header { get; set; }
        public int Order { get; set; }
        public bool IsCurrentSection { get; set; }
    }
}
