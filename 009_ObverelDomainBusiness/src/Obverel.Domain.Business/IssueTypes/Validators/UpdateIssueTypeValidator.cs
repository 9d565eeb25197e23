/*
 * Validates an issue type update, combining simple field rules with repository lookups. Checks
 * that query storage sit inside DependentRules, so they run only once the rules they depend on
 * have passed.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.IssueTypes;

namespace Obverel.Domain.Business.IssueTypes.Validators;

public class UpdateIssueTypeValidator : AbstractValidator<UpdateIssueType>
{
    public UpdateIssueTypeValidator(
        ICustomScreenRepository customScreenRepository,
        IIssueTypeRepository issueTypeRepository
    )
    {
        // The existence lookup is nested under NotNull, so a missing Id gives one null error and
        // no repository query.
        RuleFor(issueType => issueType.Id)
            .NotNull()
            .WithMessage("{PropertyName} cannot be null.")
            .DependentRules(() =>
            {
                RuleFor(issueType => issueType.Id)
                    .DoesExist(async id => await issueTypeRepository.DoAllExist([id]));
            });

        // If any Name rule fails, for example a 51-character or empty name, neither the
        // IssueFormIid lookup nor the uniqueness query runs.
        RuleFor(issueType => issueType.Name)
            .MaximumLength(50)
            .WithMessage("{PropertyName} cannot exceed 50 characters.")
            .NotEmpty()
            .WithMessage("{PropertyName} is required.")
            .NotNull()
            .WithMessage("{PropertyName} cannot be null.")
            .DependentRules(() =>
            {
                // The form counts as existing when a custom screen search filtered on this Id
                // returns at least one item.
                RuleFor(issueType => issueType.IssueFormIid)
                    .DoesExist(async iid => await customScreenRepository.Search(new AdvancedIssueFormRootFilter()
                    {
                        Filter = new AdvancedIssueFormFilter()
                        {
                            Id = iid
                        }
                    })
                        .ContinueWith(t => t.Result.Items.Count > 0));

                // Passes the update's own Id together with the name to the uniqueness query.
                RuleFor(issueType => issueType.Name)
                    .IsUnique(async (issueType, name) => await issueTypeRepository.IsUnique(issueType.Id, name));
            });
    }
}
