/*
 * Checks a request to delete an issue task by searching for the task by its Iid and requiring that
 * it belongs to the issue given in the root context data. A missing task or a mismatched issue
 * adds one translated failure. Callers must put "RequestedIssueIid" into RootContextData before
 * validating.
 */
using FluentValidation;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.Models.Issue.Tasks;


namespace Obverel.Domain.Business.Issues.Tasks.Validators;

public class DeleteIssueTaskValidator : AbstractValidator<ViewIssueTask> {
    public DeleteIssueTaskValidator(IIssueTasksRepository issueTasksRepository, ICachedLabelTranslator labelTranslator) {
        this.RuleFor(issueTask => issueTask.Iid)
            .CustomAsync(async (issueTaskIid, context, cancellationToken) => {
                // PageSize 1 is enough because only the task's existence and its owning issue
                // number are checked.
                IssueTaskRootFilter issueTaskRootFilter = new IssueTaskRootFilter {
                    PageSize = 1,
                    Filter = new IssueTaskFilter {
                        Iid = issueTaskIid
                    }
                };
                ViewIssueTask? issueTask = (await issueTasksRepository.Search(issueTaskRootFilter))
                    .Items.FirstOrDefault();
                // A missing key or a non-int value falls back to 0, so a found task whose
                // IssueNumber is nonzero then fails.
                int requestedIssueIid =
                    context.RootContextData["RequestedIssueIid"] as int? ?? 0;

                if (issueTask == null || issueTask.IssueNumber != requestedIssueIid) {
                    context.AddFailure(
                        labelTranslator.TranslateLabels(
                            $"{{custom.issue.label}} Task ({issueTaskIid}) does not correspond to an existing {{custom.issue.label}} Task on {{custom.issue.label}} ({requestedIssueIid}).")
                    );
                }
            });
    }
}
