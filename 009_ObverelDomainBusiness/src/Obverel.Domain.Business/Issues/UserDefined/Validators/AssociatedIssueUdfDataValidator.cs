/*
 * Validates associated-issue field data: the shared UdfId check from UdfCommonRules, then a check
 * on each listed issue id that it is positive and that the issue repository returns an issue for
 * it.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class AssociatedIssueUdfDataValidator : AbstractValidator<CreateAssociatedIssueUdfData>
{
    public AssociatedIssueUdfDataValidator(
        IIssueRepository issueRepository,
        IUserDefinedFieldsRepository userDefinedFieldsRepository
    )
    {
        UdfCommonRules.AddCommonUdfRules(this, userDefinedFieldsRepository, x => x.UdfId, x => x.UdfType);

        // Each element of Values is checked on its own, so for [3, 0] the 0 fails GreaterThan. The
        // lookup is asynchronous, and its message shows the rejected id.
        RuleForEach(a => a.Values)
            .GreaterThan(0)
            .DoesExistWithCustomMessage(async value => await issueRepository.GetIssue(value) != null,
                "Invalid AssociatedIssue: {PropertyValue}")
            .When(a => !a.Values.IsNullOrEmpty());
    }
}
