/*
 * Validates large-text field data: the shared UdfId check, plus a cap of 7800 characters on Value.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class LargeTextUdfDataValidator : AbstractValidator<CreateLargeTextUdfIssueData>
{
    public LargeTextUdfDataValidator(IUserDefinedFieldsRepository userDefinedFieldsRepository)
    {
        UdfCommonRules.AddCommonUdfRules(this, userDefinedFieldsRepository, x => x.UdfId, x => x.UdfType);

        // The cap is skipped for null, empty or whitespace-only text. So a value made of 8000
        // spaces passes, while 7801 letters fail.
        RuleFor(t => t.Value)
            .MaximumLength(7800)
            .When(t => !string.IsNullOrWhiteSpace(t.Value));
    }
}
