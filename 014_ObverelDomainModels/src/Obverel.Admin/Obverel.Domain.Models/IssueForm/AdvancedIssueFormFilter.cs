/*
 * Issue form filter tree node whose only field condition is on Id.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.IssueForm;

public class AdvancedIssueFormFilter : AdvancedFilter<AdvancedIssueFormFilter>
{
    public IntFilter Id { get; set; }
}
