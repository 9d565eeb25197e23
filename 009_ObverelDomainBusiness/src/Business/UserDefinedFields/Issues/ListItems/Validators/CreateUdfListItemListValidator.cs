/*
 * Checks a batch of new list items for a user-defined field before they are created. The shape
 * checks run first: the list must not be null or empty and may hold at most 200 items. Only when
 * those pass do two branches run. One branch requires a single shared parent field that exists in
 * the repository. The other checks names, then asks the list-item repository whether the
 * parent/name pairs are unique and, if any item names a task group, whether those groups exist.
 * DependentRules gates each stage, so later lambdas such as First() never run on a null or empty
 * list.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.ListItems.Validators;

public class CreateUdfListItemListValidator : AbstractValidator<IEnumerable<CreateUdfListItem>>
{
    public CreateUdfListItemListValidator(
        IUdfListItemsRepository udfListItemsRepository,
        IUserDefinedFieldsRepository fieldsRepository, 
        ITaskGroupRepository taskGroupRepository)
    {
        RuleFor(list => list)
            .NotNull()
            .WithMessage("List items must not be null.")
            .NotEmpty()
            .WithMessage("List items must not be empty.")
            .Must( list => list.Count() <= 200)
            .WithMessage("List items cannot exceed 200 items.")
            .DependentRules(() =>
        {
            // The When condition counts every item, so a one-item list skips this check, and
            // ApplyConditionTo.AllValidators extends the condition to this Must. For three items
            // with parents 5, 5 and 7, Distinct yields 2 and the rule fails.
            RuleFor( list => list )
                .Must( l => l.Select( i => i.ParentUserDefinedFieldIid).Distinct().Count() == 1)
                .When( list => list.Select( i => i.ParentUserDefinedFieldIid).Count() > 1, ApplyConditionTo.AllValidators )
                .WithMessage("List items must all have the same parent user defined field.")
                .DependentRules(() =>
            {
                // Reads the parent from the first item only, which suffices once all parents are
                // known to match.
                ValidatorsForExistingEntity.DoesExist(
                    RuleFor(list => list.First().ParentUserDefinedFieldIid),
                    async iid => await fieldsRepository.DoesExist( new UserDefinedFieldFilter {Iid = iid} ),
                    "ParentUserDefinedFieldIid"
                );
            });

            // The null check matters because the later Length checks use ?., which lets a null
            // name pass them. Distinct compares names by exact string equality, so "A" and "a" are
            // not duplicates.
            RuleFor( list => list )
                .Must( l => l.All( i => i.Name != null ))
                .WithMessage("List item name cannot be null.")
                .Must( l => !l.Select( i => i.Name ).Any(n => n?.Length < 1 ))
                .WithMessage("List item name cannot be empty.")
                .Must( l => !l.Select( i => i.Name ).Any(n => n?.Length > 50 ))
                .WithMessage("List item name cannot exceed 50 characters.")
                .Must( l => l.Select( i => i.Name).Distinct().Count() == l.Count())
                .WithMessage("List items cannot contain duplicate names.")
                .DependentRules(() =>
            {
                // Sends every item as a (parent iid, name) pair in one repository call and reports
                // failures under Name.
                ValidatorsForUniqueness.IsUnique(
                    RuleFor(list => list),
                    async list => await udfListItemsRepository.AreUnique(MapItemsToKeyValuePairs(list))
                ).WithName("Name");
                
                // Items without a task group are filtered out before the cast to int, so groups 3,
                // null and 4 query only 3 and 4.
                When( list => list.Any( i => i.TaskGroupIid.HasValue),
                    () =>
                {
                    ValidatorsForExistingEntity.DoesExist(
                        RuleFor( list => list),
                        async list => await taskGroupRepository.DoAllExist(
                            list.Select(i => i.TaskGroupIid).Where(id => id.HasValue).Cast<int>()),
                        "TaskGroupIid"
                    );
                });
            });
            
        });
    }

    /// <summary>
    /// Keeps input order and any duplicates, and builds the list before the awaited call.
    /// </summary>
    private List<KeyValuePair<int, string>> MapItemsToKeyValuePairs(IEnumerable<CreateUdfListItem> listItems)
    {
        return listItems.Select(item => new KeyValuePair<int, string>(item.ParentUserDefinedFieldIid, item.Name)).ToList();
    }
}
