/*
 * Defines FluentValidation rules for a new subtype. The level must be a defined, non-default enum
 * value. The name must be 1 to 50 characters, and only then is it checked for uniqueness within
 * its level. The parent id must exist: as an issue type for Subtype1, or otherwise as a subtype
 * found at the level one below in enum value.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Subtypes.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IssueTypes;
using Obverel.Domain.Models.Subtypes;

namespace Obverel.Domain.Business.Subtypes.Validators;

public class CreateSubTypeValidator : AbstractValidator<CreateSubType>
{
    public CreateSubTypeValidator(ISubtypeRepository subtypesRepository,
                                  IIssueTypeRepository issueTypesRepository)
    {
        // NotEmpty rejects the enum's default value as well as undefined ones.
        RuleFor(subType => subType.Level).IsInEnum().NotEmpty();
        RuleFor(subType => subType.Name).Length(1, 50).NotNull()
            .DependentRules(() =>
            {
                // DependentRules keeps this repository call from running on a null or over-long
                // name. Uniqueness is per level, so the same name may exist at different levels.
                RuleFor(subType => subType.Name).IsUnique(async (subtype, name) => await subtypesRepository.IsUnique(name, subtype.Level));
            });
        RuleFor(subType => subType.ParentIid).NotEmpty()
            .MustAsync(async (subType, parentId, cancellation) =>
            {
                // A Subtype1 must hang under an existing issue type, looked up by a single-value
                // Iid filter.
                var parentSubtype = await issueTypesRepository.Search(new IssueTypeRootFilter { Filter = new IssueTypeFilter { Iid = new IntFilter { Type = IntMatchType.IsAnyOf, Values = new List<int> { parentId } } } });

                return parentSubtype.Items.Any();
            })
            .When(s => s.Level == SubtypeLevel.Subtype1)
            .WithMessage("{PropertyName} must match an existing SubType or IssueType");
        RuleFor(subType => subType.ParentIid).NotEmpty()
            .MustAsync(async (subType, parentId, cancellation) =>
            {
                // Level - 1 subtracts one from the enum's underlying value, so a parent of a
                // Subtype3 is searched at the level whose value is one below Subtype3's.
                var parentSubtype = await subtypesRepository.Search(new SubtypeRootFilter { Filter = new SubtypeFilter { Iid = new IntFilter { Type = IntMatchType.IsAnyOf, Values = new List<int> { parentId } } } }, subType.Level - 1);

                return parentSubtype.Items.Any();
            })
            .When(s => s.Level != SubtypeLevel.Subtype1)
            .WithMessage("{PropertyName} must match an existing SubType or IssueType");
    }
}
