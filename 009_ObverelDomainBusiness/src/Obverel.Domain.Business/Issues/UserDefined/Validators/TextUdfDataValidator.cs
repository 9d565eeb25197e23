/*
 * Validates text field data: the shared UdfId check, plus a cap of 256 characters on Value, far
 * below the 7800 allowed for large text.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class TextUdfDataValidator : AbstractValidator<CreateTextUdfIssueData>
{
    public TextUdfDataValidator(IUserDefinedFieldsRepository userDefinedFieldsRepository)
    {
        UdfCommonRules.AddCommonUdfRules(this, userDefinedFieldsRepository, x => x.UdfId, x => x.UdfType);

        // Empty or whitespace-only text skips the cap entirely. A 257-character string with any
        // non-space character fails.
        RuleFor(t => t.Value)
            .MaximumLength(256)
            .When(t => !string.IsNullOrWhiteSpace(t.Value));
    }
}
