/*
 * Blocks deletion of an issue type whose id is zero or still referenced by open issues, and
 * reports which case failed through one message placeholder.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.IssueTypes;

namespace Obverel.Domain.Business.IssueTypes.Validators;

public class DeleteIssueTypeValidator : AbstractValidator<ViewIssueType>
{
    private readonly IIssueRepository _issueRepository;

    public DeleteIssueTypeValidator(IIssueRepository issueRepository)
    {
        _issueRepository = issueRepository;

        RuleFor(issueType => issueType.Id)
        .MustAsync(VerifyIssueTypeIsNotRelatedToAnyOpenIssues)
        .WithMessage("{ConditionalErrorMessage}");
    }

    /// <summary>
    /// Checks for zero first so no repository call is made for it. Each failing branch fills
    /// ConditionalErrorMessage, the placeholder in the rule's WithMessage, and returns false.
    /// </summary>
    private async Task<bool> VerifyIssueTypeIsNotRelatedToAnyOpenIssues(ViewIssueType issueType, int Id, ValidationContext<ViewIssueType> context, CancellationToken cancellation)
    {
        if (Id == 0)
        {
            context.MessageFormatter.AppendArgument("ConditionalErrorMessage", "A valid IssueType Id is required. ");
            return false;
        }
        if (await _issueRepository.DoOpenIssuesReferenceIssueType(Id))
        {
            context.MessageFormatter.AppendArgument("ConditionalErrorMessage", "IssueType is currently referenced within open issues and cannot be deleted. ");
            return false;
        }
        return true;
    }
}
