/*
 * Validates yes/no field data with only the shared rule: UdfId must name an existing field of the
 * entity's UdfType. The value itself is not checked.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class BooleanUdfDataValidator : AbstractValidator<CreateYesNoUdfIssueData>
{
    public BooleanUdfDataValidator(IUserDefinedFieldsRepository userDefinedFieldsRepository)
    {
        UdfCommonRules.AddCommonUdfRules(this, userDefinedFieldsRepository, x => x.UdfId, x => x.UdfType);
    }
}
