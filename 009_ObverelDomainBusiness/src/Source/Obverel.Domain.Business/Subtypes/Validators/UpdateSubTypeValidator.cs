/*
 * Validates an UpdateSubtype request before it is applied. It checks the level, the name's length
 * and uniqueness, that the parent id exists (an issue type for level 1, otherwise a subtype one
 * level up) and that the subtype id exists at its level. It also requires the stored parent id to
 * match the one sent. Most checks are asynchronous repository lookups, so FluentValidation
 * requires ValidateAsync rather than Validate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Subtypes.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IssueTypes;
using Obverel.Domain.Models.Subtypes;

namespace Obverel.Domain.Business.Subtypes.Validators;

public class UpdateSubTypeValidator : AbstractValidator<UpdateSubtype>
{
    /// <summary>
    /// Kept only for the private parent-unchanged check; the constructor's rules use the injected
    /// repositories directly.
    /// </summary>
    private readonly ISubtypeRepository _subTypesRepository;

    public UpdateSubTypeValidator(ISubtypeRepository subtypesRepository, IIssueTypeRepository issueTypesRepository)
    {
        _subTypesRepository = subtypesRepository;
        // NotEmpty also rejects the enum's default value, which IsInEnum alone would accept.
        RuleFor(subType => subType.Level).IsInEnum().NotEmpty();

        RuleFor(subType => subType.Name)
            .Length(min: 1, max: 50)
            .NotNull()
            .DependentRules(() =>
            {
                // Inside DependentRules, so a null or over-long name never triggers a repository
                // call; Id and Level are passed along with the name.
                RuleFor(subType => subType.Name).IsUnique(async (subtype, name) =>
                {
                    return await subtypesRepository.IsUnique(subtype.Id, name, subtype.Level);
                });
            });

        // Level 1 subtypes hang off issue types, so the parent is searched by Iid with a
        // single-value In filter and passes if any item comes back.
        RuleFor(subType => subType.ParentIid).NotEmpty().MustAsync(
                async (subType, parentId, cancellation) =>
                {
                    //check IssueTypes if level is the first subtype level
                    return (await issueTypesRepository.Search(new IssueTypeRootFilter
                    {
                        Filter = new IssueTypeFilter
                        {
                            Iid = new IntFilter
                            {
                                Type = IntMatchType.In,
                                Values = new List<int> { parentId }
                            }
                        }
                    })).Items.Any();
                }).When(s => s.Level == SubtypeLevel.Level_1)
            .WithMessage("{PropertyName} must match an existing SubType or IssueType");

        RuleFor(subType => subType.ParentIid).NotEmpty().MustAsync(
                async (subType, parentId, cancellation) =>
                {
                    // Searches subtypes at the level whose enum value is one less than this
                    // subtype's.
                    return (await subtypesRepository.Search(new SubtypeRootFilter
                        {
                            Filter = new SubtypeFilter
                            {
                                Iid = new IntFilter
                                {
                                    Type = IntMatchType.In,
                                    Values = new List<int> { parentId }
                                }
                            }
                        }, subType.Level - 1)
                    ).Items.Any();
                }).When(s => s.Level != SubtypeLevel.Level_1)
            .WithMessage("{PropertyName} must match an existing SubType or IssueType");

        // Existence is checked at the subtype's own level, wrapping the id in a one-element
        // collection.
        RuleFor(subType => subType.Id).NotNull().DependentRules(() =>
            RuleFor(subType => subType.Id).MustAsync(async (subType, id, token) =>
            {
                return await subtypesRepository.DoAllExist([id], subType.Level);
            }));

        // Runs alongside the existence rules, so one bad ParentIid can yield several errors; the
        // message text is supplied by the method through the placeholder.
        RuleFor(subType => subType.ParentIid).NotEmpty()
            .MustAsync(VerifySubTypeParentIdWasNotModified).WithMessage("{ConditionalErrorMessage}");
    }

    private async Task<bool> VerifySubTypeParentIdWasNotModified(UpdateSubtype subType, int parentId,
        ValidationContext<UpdateSubtype> context,
        CancellationToken cancellation)
    {
        // Loads the stored record by Id; the null-conditionals turn a null result or null Items
        // into null.
        ViewSubtype resultItem = (await _subTypesRepository.Search(new SubtypeRootFilter
            {
                Filter = new SubtypeFilter
                {
                    Iid = new IntFilter
                    {
                        Type = IntMatchType.In,
                        Values = new List<int> { subType.Id }
                    }
                }
            }, subType.Level)
        )?.Items?.FirstOrDefault();

        if (resultItem == null)
        {
            context.MessageFormatter.AppendArgument("ConditionalErrorMessage",
                "Something went wrong, a Subtype returned as null. ");
            return false;
        }

        // Any difference fails, so an update can never move a subtype under a new parent.
        if (resultItem.ParentIid != subType.ParentIid)
        {
            context.MessageFormatter.AppendArgument("ConditionalErrorMessage",
                "ParentIid cannot be updated");
            return false;
        }

        return true;
    }
}
