/*
 * Validates a new issue type. Name must be present and at most 50 characters, and only when those
 * checks pass is the form id looked up and the name checked for uniqueness.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.IssueTypes;

namespace Obverel.Domain.Business.IssueTypes.Validators;

public class CreateIssueTypeValidator : AbstractValidator<CreateIssueType>
{
    public CreateIssueTypeValidator(
        ICustomScreenRepository customScreenRepository,
        IIssueTypeRepository issueTypeRepository)
    {
        RuleFor(issueType => issueType.Name)
            .MaximumLength(50).WithMessage("{PropertyName} cannot exceed 50 characters.")
            .NotEmpty().WithMessage("{PropertyName} is required.")
            .NotNull().WithMessage("{PropertyName} cannot be null.")
            .DependentRules(() =>
            {
                // Searches forms by this id and treats any match as existing; the id may be the
                // default that Create filled in.
                RuleFor(issueType => issueType.IssueFormIid)
                    .DoesExist(async (iid) => await customScreenRepository.Search(new AdvancedIssueFormRootFilter
                    {
                        Filter = new AdvancedIssueFormFilter()
                        {
                            Id = iid
                        }
                    }).ContinueWith(t => t.Result.Items.Count > 0));

                // This rule sits inside DependentRules, so the uniqueness query runs only for
                // names that passed the length and presence checks.
                RuleFor(issueType => issueType.Name)
                    .IsUnique(async (name) =>
                    {
                        return await issueTypeRepository.IsUnique(name);
                    });
            });
    }   
}
