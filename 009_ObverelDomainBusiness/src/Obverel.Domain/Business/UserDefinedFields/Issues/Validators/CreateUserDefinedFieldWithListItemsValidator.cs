/*
 * Validates a request to create a user defined field with its list items. The injected base field
 * validator checks Udf and the list item list validator checks ListItems, and the two rules run
 * independently.
 */
using FluentValidation;
using Obverel.Domain.Business.UserDefinedFields.Issues.ListItems.Validators;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Validators;

public class CreateUserDefinedFieldWithListItemsValidator : AbstractValidator<CreateUserDefinedFieldWithListItems>
{
    public CreateUserDefinedFieldWithListItemsValidator(
        UserDefinedFieldBaseValidator userDefinedFieldBaseValidator, 
        CreateUdfListItemListValidator createUdfListItemListValidator)
    {
        RuleFor(u => u.Udf).SetValidator(userDefinedFieldBaseValidator);
        RuleFor(u => u.ListItems).SetValidator(createUdfListItemListValidator);
    }
}
