/*
 * Paged, sortable root that wraps an AdvancedIssueFormFilter tree.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.IssueForm;

public class AdvancedIssueFormRootFilter : AdvancedRootFilter<AdvancedIssueFormFilter, AdvancedIssueFormSortFields>;
