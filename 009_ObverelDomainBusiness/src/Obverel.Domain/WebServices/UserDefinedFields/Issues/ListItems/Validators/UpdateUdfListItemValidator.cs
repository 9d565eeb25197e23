/*
 * Checks an UpdateUdfListItem request by combining format checks with repository lookups. For the
 * name, parent field and item id, the cheap checks run first. The DependentRules lookup for each
 * field runs only when those checks pass, so these queries do not run on a null or wrongly sized
 * value. The name must pass a uniqueness check tied to the parent field. The parent field and the
 * item itself must exist, and a task group is looked up only when one is given.
 */
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using FluentValidation;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.ListItems.Validators
{
    public class UpdateUdfListItemValidator : AbstractValidator<UpdateUdfListItem>
    {
        public UpdateUdfListItemValidator(
            IUdfListItemsRepository udfListItemsRepository,
            IUserDefinedFieldsRepository fieldsRepository,
            ITaskGroupRepository taskGroupRepository
        )
        {
            // An empty name fails Length(1, 50), and so does a 51-character name, so the
            // uniqueness query below is skipped for both.
            RuleFor(item => item.Name)
                .NotNull()
                .Length(1, 50)
                .DependentRules(() => 
                {
                    RuleFor(item => item.Name)
                    .IsUnique(uniqueCheck: async (UpdateUdfListItem item, string name) =>
                    {
                        // The item's Iid and its parent field id are passed with the name, so the
                        // repository can judge uniqueness within one field and tell which item is
                        // being updated.
                        return await udfListItemsRepository.IsUnique(item.Iid, item.ParentUserDefinedFieldIid, name);
                    });
                });
            // The custom message replaces the default not-null wording, and the existence lookup
            // below runs only once a value is present.
            RuleFor(item => item.ParentUserDefinedFieldIid)
                .NotNull()
                .WithMessage("{PropertyName} must not be null.")
                .DependentRules(() =>
                {
                    RuleFor(item => item.ParentUserDefinedFieldIid)
                    .DoesExist(
                        existCheck: async (int iid) => await fieldsRepository.DoesExist(new UserDefinedFieldFilter { Iid = iid }), 
                        propertyName: "User Defined Field"
                    );
                });
            // TaskGroupIid is optional: a null value skips the existence check entirely, while any
            // given id must match an existing task group.
            When(item => item.TaskGroupIid != null, () => 
            {
                RuleFor(item => item.TaskGroupIid)
                .DoesExist(taskGroupRepository, propertyName: "TaskGroup");
            });
            
            // The item being updated must itself exist, and it is looked up by Iid through the
            // same list item repository used for the name check.
            RuleFor(item => item.Iid)
                .NotNull()
                .DependentRules(() => 
                {
                    RuleFor(item => item.Iid)
                    .DoesExist(
                        existCheck: async (int iid) => {
                            return await udfListItemsRepository.DoesExist(new UdfListItemFilter() {Iid = iid });
                        },
                        propertyName: "User Defined Field List Item"
                    );
                });
        }
    }
}
