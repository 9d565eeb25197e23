/*
 * Binds the audit history root filter to its nested filter and sort types. It adds no rules itself
 * and only forwards the nested-filter validator to the base.
 */
using FluentValidation;
using M = Obverel.Domain.Models.Issue.History.IssueAuditHistory;

namespace Obverel.Domain.Business.Issues.History.Validators;

public class RootAuditHistoryFilterValidator : AdvancedRootFilterValidator<M.AdvancedAuditHistoryRootFilter,
    M.AdvancedAuditHistoryFilter, M.AdvancedAuditHistorySortOptions>
{
    public RootAuditHistoryFilterValidator(IValidator<M.AdvancedAuditHistoryFilter> advancedFilterValidator) : base(
        advancedFilterValidator)
    {
    }
}
