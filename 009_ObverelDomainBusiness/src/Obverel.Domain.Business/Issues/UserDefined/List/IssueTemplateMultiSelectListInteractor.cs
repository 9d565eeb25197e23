/*
 * Provides the issue-template version of the shared multi-select list interactor. The generic
 * base, typed to the issue-template multi-select repository, does the work. This class only fixes
 * the authorization claim and the entity name it passes up.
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
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.UserDefined.List
{
    public class IssueTemplateMultiSelectListInteractor : MultiSelectListInteractorBase<IIssueTemplateMultiSelectListRepository>,
        IIssueTemplateMultiSelectListInteractor
    {
        /// <summary>
        /// The requirement is supplied through an override, so the base class, not the constructor,
        /// decides where the claim is used.
        /// </summary>
        protected override AuthorizationClaim RequiredClaim => AuthorizationClaim.EditIssueTemplates;
        /// <summary>
        /// The braces mark a label token rather than literal text, and the constructor hands the
        /// base a label translator alongside it.
        /// </summary>
        protected override string NameOfEntity => "{custom.label.issue} templates";
        /// <summary>
        /// All eight dependencies go straight to the base constructor in the same order, and the
        /// class adds no state of its own.
        /// </summary>
        public IssueTemplateMultiSelectListInteractor(IIssueTemplateMultiSelectListRepository issueTemplateMultiSelectListRepository,
            IUdfListItemsRepository udfListItemsRepository, 
            IClaimsAuthorizer claimsAuthorizer,
            IValidator<MultiSelectListItemFilter> filterValidator,
            IValidator<GetFilteredListItemsInput> getFilteredListItemsValidator,
            ILabelTranslator labelTranslator,
            IApplicationParameterInteractor applicationParameterInteractor,
            ILogger<IssueTemplateMultiSelectListInteractor> logger) : base(issueTemplateMultiSelectListRepository, udfListItemsRepository, claimsAuthorizer, filterValidator, getFilteredListItemsValidator, labelTranslator, applicationParameterInteractor, logger)
        {
        }
    }
}
