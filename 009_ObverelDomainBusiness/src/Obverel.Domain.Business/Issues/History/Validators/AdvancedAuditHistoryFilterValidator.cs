/*
 * Checks an advanced audit history filter property by property. Each one goes to the injected
 * validator for its type: int for identifiers, string for type, values and modifier, and date for
 * the modification time.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using M = Obverel.Domain.Models.Issue.History.IssueAuditHistory;

namespace Obverel.Domain.Business.Issues.History.Validators;

public class AdvancedAuditHistoryFilterValidator : AdvancedFilterValidator<M.AdvancedAuditHistoryFilter>
{
    public AdvancedAuditHistoryFilterValidator(IValidator<IntFilter> intFilterValidator,
        IValidator<StringFilter> stringFilterValidator, IValidator<DateFilter> dateFilterValidator)
    {
        RuleFor(f => f.Id).SetValidator(intFilterValidator!);
        RuleFor(f => f.IssueIid).SetValidator(intFilterValidator!);
        RuleFor(f => f.Type).SetValidator(stringFilterValidator!);
        RuleFor(f => f.OldValue).SetValidator(stringFilterValidator!);
        RuleFor(f => f.NewValue).SetValidator(stringFilterValidator!);
        RuleFor(f => f.ModifiedBy).SetValidator(stringFilterValidator!);
        // ModifiedByUserIid is checked as an int filter, while ModifiedBy, its string counterpart,
        // uses the string validator.
        RuleFor(f => f.ModifiedByUserIid).SetValidator(intFilterValidator!);
        RuleFor(f => f.ModifiedDate).SetValidator(dateFilterValidator!);
    }
}
