/*
 * Validates an issue assignment history filter field by field. Each filterable property is paired
 * with the injected validator for its type, so the int, string and date rules are defined
 * elsewhere and reused here.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using M = Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;

namespace Obverel.Domain.Business.Issues.History.Validators;

public class AdvancedAssignmentHistoryFilterValidator : AdvancedFilterValidator<M.IssueAssignmentHistoryFilter>
{
    public AdvancedAssignmentHistoryFilterValidator(IValidator<IntFilter> intFilterValidator,
        IValidator<StringFilter> stringFilterValidator, IValidator<DateFilter> dateFilterValidator)
    {
        // Id and IssueIid share the int validator. The `!` only silences nullable warnings and has
        // no effect at run time.
        RuleFor(f => f.Id).SetValidator(intFilterValidator!);
        RuleFor(f => f.IssueIid).SetValidator(intFilterValidator!);
        RuleFor(f => f.AssignedToId).SetValidator(stringFilterValidator!);
        RuleFor(f => f.AssignedDate).SetValidator(dateFilterValidator!);
        RuleFor(f => f.AssignedById).SetValidator(stringFilterValidator!);
        RuleFor(f => f.AutoAssignType).SetValidator(stringFilterValidator!);
    }
}
