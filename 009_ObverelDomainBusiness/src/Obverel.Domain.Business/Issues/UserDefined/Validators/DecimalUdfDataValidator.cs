/*
 * Validates decimal field data: the shared UdfId check, plus a limit of two decimal places on a
 * Value that is supplied.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class DecimalUdfDataValidator : AbstractValidator<CreateDecimalUdfIssueData>
{
    public DecimalUdfDataValidator(IUserDefinedFieldsRepository userDefinedFieldsRepository)
    {
        UdfCommonRules.AddCommonUdfRules(this, userDefinedFieldsRepository, x => x.UdfId, x => x.UdfType);

        // Rounding to two places must leave the value unchanged. For example, 12.34 passes, while
        // 12.345 rounds to a different value and fails. A null Value skips the check.
        RuleFor(d => d.Value)
            .Must(x => Math.Round(x.GetValueOrDefault(), 2).Equals(x))
            .When(d => d.Value.HasValue);
    }
}
