/*
 * Handles two issue-form operations: toggling a form's active flag, and listing the user-defined
 * fields of one type on the form tied to an issue's type. SetActiveStatus follows an authorize,
 * update, report pattern against the custom screen repository. GetIssueUdfFieldsByType chains
 * lookups from the issue to its type id, then to the form id for that type, then to the form
 * itself. It returns NotFound at the first step that yields nothing. The translated issue label is
 * stored in an instance field at the start of each lookup and reused in log and response text, and
 * exceptions in either method become logged Error responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.IssueForm.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.IssueForm
{
    public class IssueFormInteractor : IIssueFormInteractor, IActiveToggle
    {
        private readonly ILogger<IssueFormInteractor> _logger;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ICustomScreenRepository _customScreenRepository;
        private readonly IIssueSearchInteractor _issueSearchInteractor;
        private readonly ILabelTranslator _labelTranslator;
        /// <summary>
        /// Rewritten by SetupTranslations on each GetIssueUdfFieldsByType call and shared by all
        /// calls on this instance. It stays null until the first translation completes.
        /// </summary>
        private string _issueLabel;
        private const string _issueLabelToken = "{custom.issue.label}";

        public IssueFormInteractor(ILogger<IssueFormInteractor> logger, IClaimsAuthorizer claimsAuthorizer, ICustomScreenRepository customScreenRepository, IIssueSearchInteractor issueSearchInteractor, ILabelTranslator labelTranslator)
        {
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
            _customScreenRepository = customScreenRepository;
            _issueSearchInteractor = issueSearchInteractor;
            _labelTranslator = labelTranslator;
        }

        public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<bool>();
            try
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.issueFormSettingsEdit, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to edit a Issue Form");
                }

                var result = await _customScreenRepository.SetActiveStatus(id, isActive, initiatingUser.Id);
                // Success is reported whatever boolean the repository returns, and that value is
                // passed through as data.
                response.AddInfo<Success>("Issue Form status updated")
                    .SetData(result);
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while updating the Issue Form status", e);
                response.AddInfo<Error>("A problem occurred while updating the Issue Form status");
            }
            return response;
        }

        public async Task<ServiceLayerResponse<IEnumerable<ViewIssueFormField>>> GetIssueUdfFieldsByType(int issueNumber, UdfType type, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<IEnumerable<ViewIssueFormField>>();
            try
            {
                // Must run first, because the log line and every NotFound message below embed
                // _issueLabel.
                await SetupTranslations();
                _logger.LogInformation("Retrieving {IssueLabel} Form fields for ID: {IssueNumber}", _issueLabel, issueNumber);
                var issueResult = await _issueSearchInteractor.GetIssue(issueNumber, initiatingUser);
                // Covers both a failed issue lookup and an issue that came back without data or
                // without an issue type.
                if (!issueResult.IsSuccess || issueResult.Data?.IssueType == null)
                {
                    return response.AddInfo<NotFound>($"{_issueLabel} not found");
                }

                // A missing type Iid becomes 0 here and is still passed to the form lookup.
                var issueTypeId = issueResult.Data.IssueType.Iid.GetValueOrDefault();
                var issueFormIid = await _customScreenRepository.GetIssueFormIidForIssueType(issueTypeId);
                // A form id of 0 is treated as meaning no form is configured for this issue type.
                if (issueFormIid == 0)
                {
                    return response.AddInfo<NotFound>($"{_issueLabel} Form ID not found");
                }

                var advancedIssueFormRootFilter = new AdvancedIssueFormRootFilter()
                {
                    Filter = new AdvancedIssueFormFilter()
                    {
                        Id = issueFormIid
                    }
                };

                var issueForm = await _customScreenRepository.Search(advancedIssueFormRootFilter);
                // Only the first item of the search is used below, so an empty result is the last
                // NotFound case.
                if (issueForm?.Items == null || issueForm.Items.Count == 0)
                {
                    return response.AddInfo<NotFound>($"{_issueLabel} Form Data not found");
                }

                // Filter the Form Fields by UdfId and UdfKeyId.
                var viewIssueFormFields = issueForm.Items?.FirstOrDefault()?.Fields?.Where(
                    f => f.UDFId != null
                    && (int?)f.UdfKeyId == (int)type);

                // The filtered sequence is deferred, and it is null when the first form has no
                // Fields. For example, with type cast to 2, only fields with a non-null UDFId and
                // a UdfKeyId of 2 survive; a null UdfKeyId never matches.
                return response.SetData(viewIssueFormFields);
            }
            catch (Exception e)
            {
                // If SetupTranslations itself threw, this text uses whatever _issueLabel held
                // before, which may be null.
                _logger.Error($"A problem occurred while retrieving the {_issueLabel} Form fields", e);
                return response.AddInfo<Error>($"A problem occurred while retrieving the {_issueLabel} Form fields");
            }
        }

        private async Task SetupTranslations()
        {
            await _labelTranslator.SetupTranslations();
            _issueLabel = _labelTranslator.TranslateLabels(_issueLabelToken);
        }
    }
}
