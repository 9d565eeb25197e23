/*
 * Validates the root issue line item filter. It adds no rules of its own and hands the injected
 * per-field filter validator to its base class.
 */
using Obverel.Domain.Models.Billing;
using FluentValidation;

namespace Obverel.Domain.Business.Billing.Validators
{
    public class RootIssueLineItemFilterValidator : AdvancedRootFilterValidator<IssueLineItemRootFilter, IssueLineItemFilter, IssueLineItemSortOptions>
    {
        public RootIssueLineItemFilterValidator(IValidator<IssueLineItemFilter> advancedFilterValidator) : base(advancedFilterValidator)
        {
        }
    }
}
