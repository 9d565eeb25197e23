/*
 * Validates a request to create a list item under a user defined field, with FluentValidation
 * rules built in the constructor. Each format check gates a repository lookup through
 * DependentRules, so the asynchronous uniqueness and existence queries run only on values that
 * passed the cheaper checks.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.ListItems.Validators;

public class CreateUdfListItemValidator : AbstractValidator<CreateUdfListItem>
{
    public CreateUdfListItemValidator(
        IUdfListItemsRepository udfListItemsRepository,
        IUserDefinedFieldsRepository fieldsRepository, 
        ITaskGroupRepository taskGroupRepository)
    {
        RuleFor(item => item.Name)
            .NotNull()
            .Length(1, 50)
            .DependentRules(() =>
            {
                // The name is checked for uniqueness together with the item's parent field iid,
                // not on its own.
                ValidatorsForUniqueness.IsUnique(
                    RuleFor(item => item.Name),
                    async (item, name) => await udfListItemsRepository.IsUnique(item.ParentUserDefinedFieldIid, name)
                );
            });

        RuleFor(item => item.ParentUserDefinedFieldIid)
            .NotNull()
            .WithMessage("{PropertyName} must not be null.")
            .DependentRules(() =>
            {
                // Runs only for a non-null iid, which the repository looks up through a filter
                // that sets only Iid.
                ValidatorsForExistingEntity.DoesExist(
                    RuleFor(item => item.ParentUserDefinedFieldIid),
                    async iid => await fieldsRepository.DoesExist( new UserDefinedFieldFilter {Iid = iid} ),
                    "User Defined Field"
                );
            });

        // A missing task group is allowed, and only a supplied value is looked up in the
        // repository.
        When(item => item.TaskGroupIid.HasValue, () =>
        {
           ValidatorsForExistingEntity.DoesExist(
                RuleFor(item => item.TaskGroupIid),
                taskGroupRepository,
                "Task Group"
            );
        });
    }
}
