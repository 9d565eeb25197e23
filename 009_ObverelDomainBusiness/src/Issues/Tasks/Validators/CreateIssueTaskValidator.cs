/*
 * Checks a CreateIssueTask request with FluentValidation before a task is added to an issue. The
 * issue number is checked first. Every other rule is nested under it and runs only once the number
 * is present and matches an existing issue. The nested rules cover the issue being open and
 * visible to the initiating user, text and note lengths, the assignee's existence and
 * assignability claim, the response value, the time note's issue, and the existence of the task
 * groups and sub statuses. PreValidate copies the initiating user from the root context data into
 * a field that the issue lookup reads, so callers must supply it under "InitiatingUser".
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.Models.Notes;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.Business.Issues.Tasks.Validators;

public class CreateIssueTaskValidator : AbstractValidator<CreateIssueTask>
{
    /// <summary>
    /// Holds the user of the current validation run, written by PreValidate and read by
    /// GetViewIssue when the visibility settings are fetched.
    /// </summary>
    private IUserIds _initiatingUser;

    public CreateIssueTaskValidator(
        IClaimsAuthorizer claimsAuthorizer,
        IIssueRepository issueRepository,
        ITaskGroupRepository taskGroupRepository,
        ISubstatusRepository substatusRepository,
        IUserRepository userRepository,
        INoteRepository noteRepository,
        ICachedLabelTranslator cachedLabelTranslator,
        IIssueVisibility issueVisibility)
    {
        // DependentRules makes the nested rules run only if this rule passes, so no repository
        // lookup below ever sees an empty issue number.
        RuleFor(t => t.IssueNumber)
            .NotEmpty()
            .WithMessage("Issue Number is required.").DependentRules(() =>
            {
                RuleFor(t => t.IssueNumber).DoesExist(issueRepository)
                    .WithMessage(
                        t => cachedLabelTranslator.TranslateLabels($"{{custom.issue.label}} Number {t.IssueNumber} does not correspond to an existing {{custom.issue.label}}."))
                    .DependentRules(() =>
                    {
                        // The open check goes through a visibility-filtered search, so an issue
                        // the initiating user cannot see also returns null and fails with the
                        // closed message.
                        RuleFor(t => t.IssueNumber)
                            .MustAsync(async (issueIid, cancellationToken) =>
                            {
                                if (!issueIid.HasValue)
                                {
                                    return false;
                                }

                                var issue = await GetViewIssue(issueIid.Value);
                                return issue != null && issue.IsOpen;
                            })
                            .WithMessage(cachedLabelTranslator.TranslateLabels("Cannot add tasks to the {custom.issue.label} when it is closed."));

                        RuleFor(t => t.Text).MaximumLength(50);

                        RuleFor(t => t.Text)
                            .NotEmpty()
                            .WithMessage("Text is required.");

                        RuleFor(t => t.Note).MaximumLength(1000);

                        // The When clause covers the existence check before it, so an unassigned
                        // task skips both this check and its dependent claim check.
                        RuleFor(t => t.AssignedToUserIid)
                            .DoesExist(userRepository)
                            .When(t => t.AssignedToUserIid.HasValue)
                            .WithMessage(t => $"Assigned To User Iid ({t.AssignedToUserIid}) does not correspond to an existing User.")
                            .DependentRules(() =>
                            {
                                // This runs only after the user was found, so GetUserId is called
                                // only for an existing user.
                                RuleFor(t => t.AssignedToUserIid)
                                    .MustAsync(AssignedToUserHasCorrectClaims)
                                    .When(t => t.AssignedToUserIid.HasValue)
                                    .WithMessage(t => $"Assigned To User Iid ({t.AssignedToUserIid}) does not have permission to be assigned tasks.");
                            });

                        RuleFor(t => t.TaskType)
                            .NotNull()
                            .WithMessage("Task Type is required.");


                        // Only None or Cancel is accepted at creation; for example, a request with
                        // a Yes response fails with a message that lists both allowed
                        // descriptions.
                        RuleFor(t => t.Response)
                            .Must(ResponseIsNoneOrCancelled)
                            .WithMessage(t =>
                                $"Response of '{t.Response.GetDescription()}' is not valid.  Response must either be '{TaskResponse.None.GetDescription()}' or '{TaskResponse.Cancel.GetDescription()}'.");

                        RuleFor(t => t.TimeNoteIid)
                            .DoesExist(noteRepository)
                            .When(t => t.TimeNoteIid.HasValue)
                            .WithMessage(t => $"Time Note Iid ({t.TimeNoteIid}) does not correspond to an existing Note.")
                            .DependentRules(() =>
                            {
                                // The rule targets the whole object because it compares two
                                // properties, the note's issue and the request's issue number.
                                RuleFor(t => t)
                                    .MustAsync(async (createIssueTask, cancellationToken) =>
                                    {
                                        if (!createIssueTask.TimeNoteIid.HasValue)
                                        {
                                            return true;
                                        }

                                        // No null check on the note is made here because this rule
                                        // only runs after DoesExist passed for the same note id.
                                        var note = await GetNote(createIssueTask.TimeNoteIid.Value);
                                        return note.IssueNumber == createIssueTask.IssueNumber;
                                    })
                                    .When(t => t.TimeNoteIid.HasValue)
                                    .WithMessage(t => cachedLabelTranslator.TranslateLabels($"Time Note Iid ({t.TimeNoteIid}) does not correspond to an existing Note for {{custom.issue.label}} Number {t.IssueNumber}."));
                            });

                        // Each outcome's task group id is optional, and when given it must name an
                        // active task group; the message comes from the custom validator, labelled
                        // "Task Group".
                        RuleFor(t => t.TaskGroupOnYesIid)
                            .DoesExistInActiveState(taskGroupRepository, "Task Group")
                            .When(t => t.TaskGroupOnYesIid.HasValue);

                        RuleFor(t => t.TaskGroupOnNoIid)
                            .DoesExistInActiveState(taskGroupRepository, "Task Group")
                            .When(t => t.TaskGroupOnNoIid.HasValue);

                        RuleFor(t => t.TaskGroupOnNAIid)
                            .DoesExistInActiveState(taskGroupRepository, "Task Group")
                            .When(t => t.TaskGroupOnNAIid.HasValue);


                        // Each outcome's sub status id is optional and, when given, must exist;
                        // unlike task groups, it is not checked for an active state.
                        RuleFor(t => t.SubStatusOnYesIid)
                            .DoesExist(substatusRepository)
                            .When(t => t.SubStatusOnYesIid.HasValue)
                            .WithMessage(t => $"Sub Status On Yes Iid ({t.SubStatusOnYesIid}) does not correspond to an existing Sub Status.");

                        RuleFor(t => t.SubStatusOnNoIid)
                            .DoesExist(substatusRepository)
                            .When(t => t.SubStatusOnNoIid.HasValue)
                            .WithMessage(t => $"Sub Status On No Iid ({t.SubStatusOnNoIid}) does not correspond to an existing Sub Status.");

                        RuleFor(t => t.SubStatusOnNAIid)
                            .DoesExist(substatusRepository)
                            .When(t => t.SubStatusOnNAIid.HasValue)
                            .WithMessage(t => $"Sub Status On N/A Iid ({t.SubStatusOnNAIid}) does not correspond to an existing Sub Status.");
                    });
            });

        // Local function capturing noteRepository; it filters by the note's id and takes the first
        // match, or null if none is found.
        async Task<GetNoteDto> GetNote(int noteIid)
        {
            var note = await noteRepository.Get(new NoteFilter { Id = noteIid });
            return note.FirstOrDefault();
        }

        // Reads _initiatingUser, so it works only after PreValidate has set it; a missing
        // "InitiatingUser" entry or one that is not an IUserIds stops the lookup with an exception
        // instead of a validation failure.
        async Task<ViewIssue?> GetViewIssue(int issueIid)
        {
            var issueVisibilitySettings = await issueVisibility.GetAllowedIssueRequirements(_initiatingUser.Id);

            // PageSize 1 is enough because the search is filtered to a single issue number.
            var result = await issueRepository.Search(new AdvancedIssueRootFilter
            {
                PageSize = 1,
                Filter = new AdvancedIssueFilter
                {
                    IssueNumber = issueIid,
                }
            }, issueVisibilitySettings);
            return result.Items.FirstOrDefault();
        }

        // Converts the assignee's Iid to its user id, then asks the claims authorizer whether that
        // user has the IsAssignableToTask claim; a null Iid passes.
        async Task<bool> AssignedToUserHasCorrectClaims(int? assignedToUserIid, CancellationToken cancellationToken)
        {
            if (!assignedToUserIid.HasValue)
            {
                return true;
            }

            var assignedToUserId = await userRepository.GetUserId(assignedToUserIid.Value);
            return await claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.IsAssignableToTask, assignedToUserId);
        }
    }

    /// <summary>
    /// FluentValidation calls this before any rule, which is why the field is already set when the
    /// async issue lookup runs.
    /// </summary>
    protected override bool PreValidate(ValidationContext<CreateIssueTask> context, ValidationResult result)
    {
        _initiatingUser = context.RootContextData["InitiatingUser"] as IUserIds;
        return base.PreValidate(context, result);
    }

    /// <summary>
    /// Pattern match that accepts exactly the two enum values allowed when creating a task.
    /// </summary>
    private static bool ResponseIsNoneOrCancelled(TaskResponse taskResponse)
    {
        return taskResponse is TaskResponse.None or TaskResponse.Cancel;
    }
}
