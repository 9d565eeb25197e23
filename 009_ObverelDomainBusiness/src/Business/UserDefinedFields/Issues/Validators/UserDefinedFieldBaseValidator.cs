/*
 * Holds the rules shared by the create and update models of a user-defined field. Enum-valued
 * properties must be defined members, the name must be 1 to 50 characters and unique, and a
 * reference number must be absent or positive. The repository is used only for the name uniqueness
 * search.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Validators
{
    public class UserDefinedFieldBaseValidator : AbstractValidator<UserDefinedFieldBase>
   {
        public UserDefinedFieldBaseValidator(
            IUserDefinedFieldsRepository userDefinedFieldsRepository)
        {
            // Enum.IsDefined rejects values cast from integers outside the enum, such as
            // (UdfType)999.
            RuleFor(u => u.KeyId)
                .Must(keyId => Enum.IsDefined(keyId))
                .WithMessage("KeyId must be a valid value from the UdfType enum.");

            RuleFor(u => u.Name)
                .NotEmpty()
                .Length(1, 50)
                .MustAsync(async (displayName, _) => 
                    (await userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
                    {
                        Filter = new UserDefinedFieldFilter
                        {
                            Name = new StringFilter
                            {
                                Type = StringMatchType.Is,
                                Values = [displayName]
                            }
                        }
                    })).TotalItems == 0
                )
                .Unless((u, _) => u is UpdateUserDefinedField, ApplyConditionTo.CurrentValidator)
                .WithMessage("The name '{PropertyValue}' already exists as a User Defined Field.");

            RuleFor(u => u.TextDisplayWidth)
                .Must(textDisplayWidth => Enum.IsDefined(textDisplayWidth))
                .WithMessage("TextDisplayWidth must be a valid value from the UdfFieldWidth enum.");

            // Zero and negative numbers fail; null passes.
            RuleFor(u => u.ReferenceNumber)
                .Must(referenceNumber => referenceNumber is null || referenceNumber > 0)
                .WithMessage("ReferenceNumber must be a positive integer or null.");
        }
    } 
}
