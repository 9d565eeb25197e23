/*
 * Adds a Properties object of three switches to the generic advanced root filter, which is typed
 * with issue conditions and issue sort options. All three switches start true.
 */
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;

namespace Obverel.Domain.Models.Issue
{
    public class AdvancedIssueRootFilter : AdvancedRootFilter<AdvancedIssueFilter, AdvancedIssueSortOptions>
    {
        /// <summary>
        /// Initialized inline, so a new root filter never starts with null Properties.
        /// </summary>
        public IssuePropertiesFilter Properties { get; set; } = new IssuePropertiesFilter();
    }

    public class IssuePropertiesFilter
    {
        public bool IncludeDescription { get; set; } = true;
        public bool IncludeAssets { get; set; } = true;
        public bool IncludeUdfs { get; set; } = true;
    }
}
