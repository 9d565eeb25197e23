/*
 * Binds the assignment history root filter to its nested filter and sort options. It adds no rules
 * itself; it only passes the injected nested-filter validator to the base.
 */
using FluentValidation;
using M = Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;

namespace Obverel.Domain.Business.Issues.History.Validators;

public class
    RootAssignmentHistoryFilterValidator : AdvancedRootFilterValidator<M.IssueAssignmentHistoryRootFilter,
    M.IssueAssignmentHistoryFilter, M.IssueAssignmentHistorySortOptions>
{
    public RootAssignmentHistoryFilterValidator(IValidator<M.IssueAssignmentHistoryFilter> advancedFilterValidator) :
        base(advancedFilterValidator)
    {
    }
}
