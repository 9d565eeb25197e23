/*
 * Validates number field data with only the shared rule: UdfId must name an existing field of the
 * entity's UdfType. Value has no rule here.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class NumberUdfDataValidator : AbstractValidator<CreateNumberUdfIssueData>
{
    public NumberUdfDataValidator(IUserDefinedFieldsRepository userDefinedFieldsRepository)
    {
        UdfCommonRules.AddCommonUdfRules(this, userDefinedFieldsRepository, x => x.UdfId, x => x.UdfType);
    }
}
