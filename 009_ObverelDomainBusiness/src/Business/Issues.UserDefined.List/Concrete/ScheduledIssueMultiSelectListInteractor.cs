/*
 * Handles multi-select user-defined list fields on scheduled issues by filling in the base
 * interactor's two abstract members. The base does the work: authorization, input validation and
 * searches through the repositories. It always checks the claim below first and builds its denial
 * messages from the entity name.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue.UserDefined.List;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.UserDefined.List;

public class ScheduledIssueMultiSelectListInteractor : MultiSelectListInteractorBase<IScheduledIssueMultiSelectListRepository>, IScheduledIssueMultiSelectListInteractor
{
    /// <summary>
    /// Each base method checks this claim before any repository call, so a user without it gets an
    /// Unauthorized response and no data.
    /// </summary>
    protected override AuthorizationClaim RequiredClaim => AuthorizationClaim.RecurringIssues_Edit;

    /// <summary>
    /// Passed through the label translator and then lower-cased for Unauthorized messages, so the
    /// placeholder in braces is resolved before display.
    /// </summary>
    protected override string NameOfEntity => "scheduled {custom.label.issue.plural}";

    /// <summary>
    /// The scheduled repository becomes the base's general multi-select repository, which serves
    /// selected items, while searches for available items use the shared list-items repository.
    /// </summary>
    public ScheduledIssueMultiSelectListInteractor(
        IScheduledIssueMultiSelectListRepository scheduledIssueMultiSelectListRepository,
        IUdfListItemsRepository udfListItemsRepository,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<MultiSelectListItemFilter> filterValidator,
        IValidator<GetFilteredListItemsInput> getFilteredListItemsValidator,
        ILabelTranslator labelTranslator,
        IApplicationParameterInteractor  applicationParameterInteractor,
        ILogger<ScheduledIssueMultiSelectListInteractor> logger)
            : base(
                  scheduledIssueMultiSelectListRepository,
                  udfListItemsRepository,
                  claimsAuthorizer,
                  filterValidator,
                  getFilteredListItemsValidator,
                  labelTranslator,
                  applicationParameterInteractor,
                  logger) {}
}
