/*
 * Manages issue user-defined fields across several repositories: it creates a field and places it
 * on the default issue form and in report writer data sets, optionally with validated list items;
 * it renames a field wherever it is displayed; it deletes a field along with its stored values and
 * its form, report, token and hub references; and it converts a single-select field to
 * multi-select. Each public operation runs its repository calls inside a single call to the
 * transaction manager. The insert paths must create the field first, because every later step
 * needs the identifier that the repository returns. List-item validation problems come back in a
 * ServiceLayerResponse instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.ReportWriter.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using Obverel.Domain.Transactions;
using FluentValidation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators
{
    /// <summary>
    /// Holds no per-call state, so the injected repositories are the only shared collaborators.
    /// Every public method wraps its own sequence of repository calls in a transaction.
    /// </summary>
    public class UserDefinedFieldOrchestrator : IUserDefinedFieldOrchestrator
    {
        #region Properties

        private readonly ILogger<UserDefinedFieldOrchestrator> _logger;
        private readonly ITransactionManager _transactionManager;
        private readonly IUserDefinedFieldsRepository _userDefinedFieldsRepository;
        private readonly IUdfListItemsRepository _udfListItemsRepository;
        private readonly IValidator<IEnumerable<CreateUdfListItem>> _udfListItemListValidator;
        private readonly ICustomScreenRepository _customScreenRepository;
        private readonly IReportWriterRepository _reportWriterRepository;
        private readonly IIemEmailTokenRepository _iemEmailTokenRepository;
        private readonly IIssueHubColumnSelectionsRepository _issueHubColumnSelectionsRepository;
        private readonly IIssueHubFiltersRepository _issueHubFiltersRepository;
        private readonly IIssueHubSortsRepository _issueHubSortsRepository;

        /// <summary>
        /// Limit on the user-defined field count used when deciding whether a new field goes onto
        /// the default issue form. At or above this count, the field is still defined for issue
        /// forms but is not placed on the default form.
        /// </summary>
        private const int _maxDefaultIssueFormUdCount = 500;

        #endregion

        #region Constructor

        public UserDefinedFieldOrchestrator(
            ILogger<UserDefinedFieldOrchestrator> logger,
            ITransactionManager transactionManager,
            IUserDefinedFieldsRepository userDefinedFieldsRepository,
            IUdfListItemsRepository udfListItemsRepository,
            IValidator<IEnumerable<CreateUdfListItem>> udfListItemListValidator,
            ICustomScreenRepository customScreenRepository,
            IReportWriterRepository reportWriterRepository,
            IIemEmailTokenRepository iemEmailTokenRepository,
            IIssueHubColumnSelectionsRepository issueHubColumnSelectionsRepository,
            IIssueHubFiltersRepository issueHubFiltersRepository,
            IIssueHubSortsRepository issueHubSortsRepository
        )
        {
            _logger = logger;
            _transactionManager = transactionManager;
            _userDefinedFieldsRepository = userDefinedFieldsRepository;
            _udfListItemsRepository = udfListItemsRepository;
            _udfListItemListValidator = udfListItemListValidator;
            _customScreenRepository = customScreenRepository;
            _reportWriterRepository = reportWriterRepository;
            _iemEmailTokenRepository = iemEmailTokenRepository;
            _issueHubFiltersRepository = issueHubFiltersRepository;
            _issueHubSortsRepository = issueHubSortsRepository;
            _issueHubColumnSelectionsRepository = issueHubColumnSelectionsRepository;
            _issueHubFiltersRepository = issueHubFiltersRepository;
            _issueHubSortsRepository = issueHubSortsRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the field, registers it with issue forms and report writer, and returns the new
        /// field identifier. This overload takes no completion callback, and it catches nothing, so
        /// any exception from a repository propagates out of the transaction call to the caller.
        /// </summary>
        public async Task<int> Insert(UserDefinedFieldBase userDefinedFieldToInsert, IUserIds initiatingUser)
        {
            LogAdapter.Trace(
                _logger,
                $"Inserting a new user-defined field: {{name}} ({{type}}).",
                userDefinedFieldToInsert.Name,
                userDefinedFieldToInsert.KeyId.ToString()
            );

            // The three steps share one transaction, and their order matters: both registration
            // steps take the identifier returned by the create step.
            return await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                int udFieldsIid = await InsertUserDefinedField(userDefinedFieldToInsert, initiatingUser);
                await AddFieldToDefaultIssueForm(userDefinedFieldToInsert, udFieldsIid, initiatingUser);
                await AddFieldToReportWriter(userDefinedFieldToInsert, udFieldsIid, initiatingUser);

                return udFieldsIid;
            });
        }

        /// <summary>
        /// Variant of Insert that also stores list items for the new field. It returns a response
        /// instead of throwing, so callers must check it for errors or failures rather than rely on
        /// an exception.
        /// </summary>
        public async Task<ServiceLayerResponse> InsertWithListItems(CreateUserDefinedFieldWithListItems udfWithListItemsToInsert, IUserIds initiatingUser)
        {
            UserDefinedFieldBase userDefinedFieldToInsert = udfWithListItemsToInsert.Udf;
            // Materialised once so that the logged count and the later mapping work on the same
            // items. A null ListItems throws here, before the transaction starts and outside the
            // try block below.
            List<CreateUdfListItem> listItemsToInsert = udfWithListItemsToInsert.ListItems.ToList();

            LogAdapter.Trace(
                _logger,
                $"Inserting a new user-defined field `{{name}}` ({{type}}) with {{listItemCount}} list items.",
                userDefinedFieldToInsert.Name,
                userDefinedFieldToInsert.KeyId.ToString(),
                listItemsToInsert.Count()
            );

            // This overload hands the lambda a completeScope callback. The lambda calls it only on
            // the fully successful path: no validation errors and no exception.
            return await _transactionManager.PerformActionInTransactionAsync(async (Action completeScope) =>
            {
                ServiceLayerResponse response = new();
                try
                {
                    int udFieldsIid = await InsertUserDefinedField(userDefinedFieldToInsert, initiatingUser);
                    await AddFieldToDefaultIssueForm(userDefinedFieldToInsert, udFieldsIid, initiatingUser);
                    await AddFieldToReportWriter(userDefinedFieldToInsert, udFieldsIid, initiatingUser);
                    // Runs last because each list item needs the parent identifier created above.
                    // Validation failures are written into the response rather than thrown.
                    await AddListItems(listItemsToInsert, udFieldsIid, response, initiatingUser);

                    if (response.HasErrors)
                    {
                        // Returns early without calling completeScope, so the field, form and
                        // report writer rows written above are not marked complete when the list
                        // items fail validation.
                        return response;
                    }

                    completeScope();
                }
                catch (Exception e)
                {
                    LogAdapter.Error(_logger, $"Error inserting user-defined field with list items.", e);
                    response.AddInfo<Failure>("Something went wrong creating the User Defined Field with List Items.");
                }

                return response;
            });
        }

        /// <summary>
        /// Saves the field changes and then pushes the field name to issue forms and report writer,
        /// so all three show the same display name. List items are not touched here.
        /// </summary>
        public async Task Update(UpdateUserDefinedField userDefinedFieldToUpdate, IUserIds initiatingUser)
        {
            LogAdapter.Trace(
                _logger,
                $"Updating user-defined field: {{name}} ({{type}}).",
                userDefinedFieldToUpdate.Name,
                userDefinedFieldToUpdate.KeyId.ToString()
            );

            await _transactionManager.PerformActionInTransactionAsync(async () => 
            {
                await _userDefinedFieldsRepository.Update(userDefinedFieldToUpdate, initiatingUser.Id);
                LogAdapter.Trace(
                    _logger,
                    $"User-defined field `{{name}}` updated.",
                    userDefinedFieldToUpdate.Name
                );

                // Both display-name updates are keyed by the field's Iid and use its new Name.
                // Changing the name in Update without these calls would leave forms and reports
                // showing the old label.
                await _customScreenRepository.UpdateUserDefinedFieldDisplayName(userDefinedFieldToUpdate.Iid, userDefinedFieldToUpdate.Name, initiatingUser.Id);
                LogAdapter.Trace(
                    _logger,
                    $"User-defined field `{{name}}` display name updated in Issue Forms.",
                    userDefinedFieldToUpdate.Name
                );

                await _reportWriterRepository.UpdateIssueUserDefinedDisplayName(userDefinedFieldToUpdate.Iid, userDefinedFieldToUpdate.Name);
                LogAdapter.Trace(
                    _logger,
                    $"User-defined field `{{name}}` display name updated in Report Writer.",
                    userDefinedFieldToUpdate.Name
                );
            });
        }

        /// <summary>
        /// Removes the field definition and then clears, in turn, its stored values, list data,
        /// issue form entries, report writer references, email tokens and issue hub selections,
        /// filters and sorts. Every step is awaited in sequence inside one transaction call.
        /// </summary>
        public async Task Delete(int id, IUserIds initiatingUser)
        {
            LogAdapter.Trace(
                _logger,
                $"Deleting user-defined field {{id}}.",
                id
            );

            await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                LogAdapter.Trace(
                    _logger,
                    $"Deleting user-defined field {{id}}.",
                    id
                );

                await _userDefinedFieldsRepository.Delete(id, initiatingUser.Id);
                LogAdapter.Trace(
                    _logger,
                    $"User-defined field {{id}} deleted.",
                    id
                );

                LogAdapter.Trace(
                    _logger,
                    $"Deleting existing data associated to user-defined field {{id}}.",
                    id
                );
                // Each of these calls clears one kind of stored value for the field: issue,
                // associated issue, entity, associated entity, issue search and list data. The
                // field row itself was already deleted on the line before.
                await _userDefinedFieldsRepository.DeleteExistingIssueData(id, initiatingUser.Id);
                await _userDefinedFieldsRepository.DeleteExistingAssociatedIssuesData(id, initiatingUser.Id);
                await _userDefinedFieldsRepository.DeleteExistingEntityData(id, initiatingUser.Id);
                await _userDefinedFieldsRepository.DeleteExistingAssociatedEntityData(id, initiatingUser.Id);
                await _userDefinedFieldsRepository.DeleteExistingIssueSearchData(id, initiatingUser.Id);
                await _userDefinedFieldsRepository.DeleteListData(id, initiatingUser.Id);

                LogAdapter.Trace(
                    _logger,
                    $"Deleting Issue Form data associated to user-defined field {{id}}.",
                    id
                );
                await _customScreenRepository.DeleteUserDefinedFieldFromIssueForms(id, initiatingUser.Id);
                // Not scoped to the field id. It runs after the field has been removed from the
                // forms, so it acts on form data orphaned by that removal.
                await _customScreenRepository.DeleteOrphanedIssueFormData(initiatingUser.Id);

                LogAdapter.Trace(
                    _logger,
                    $"Deleting Report Writer data associated to user-defined field {{id}}.",
                    id
                );
                await _reportWriterRepository.DeleteUserDefinedFieldFromDataSetsAndExistingReports(id, initiatingUser.Id);

                LogAdapter.Trace(
                    _logger,
                    $"Deleting IEM Token data associated to user-defined field {{id}}.",
                    id
                );
                await _iemEmailTokenRepository.DeleteUserDefinedFieldToken(id, initiatingUser.Id);

                LogAdapter.Trace(
                    _logger,
                    $"Deleting Issue Hub data associated to user-defined field {{id}}.",
                    id
                );
                // Issue hub column selections, filters and sorts referring to the field are
                // cleared last, after the report writer and token references.
                await _issueHubColumnSelectionsRepository.DeleteUserDefinedFieldColumnSelections(id, initiatingUser.Id);
                await _issueHubFiltersRepository.DeleteUserDefinedFieldFilters(id, initiatingUser.Id);
                await _issueHubSortsRepository.DeleteUserDefinedFieldSorts(id, initiatingUser.Id);
            });
        }

        /// <summary>
        /// Switches the field definition to multi-select and then migrates existing data in fixed
        /// pairs: issue, entity and search data, each list data first and then the plain data,
        /// followed by report writer. Only the definition change and the Delete calls pass the
        /// initiating user id; the migration calls take just the field id.
        /// </summary>
        public async Task ConvertSingleSelectToMultiSelect(int udFieldsId, IUserIds initiatingUser)
        {
            LogAdapter.Trace(
                _logger,
                $"Converting user-defined field {{udFieldsId}} from single select to multi select.",
                udFieldsId
            );

            await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                await _userDefinedFieldsRepository.ConvertSingleSelectToMultiSelect(udFieldsId, initiatingUser.Id);
                LogAdapter.Trace(
                    _logger,
                    $"User-defined field {{udFieldsId}} converted from single select to multi select.",
                    udFieldsId
                );

                await _userDefinedFieldsRepository.ConvertExistingIssueListDataFromSingleToMultiSelect(udFieldsId);
                await _userDefinedFieldsRepository.ConvertExistingIssueDataFromSingleToMultiSelect(udFieldsId);
                LogAdapter.Trace(
                    _logger,
                    $"Existing issue data converted from single select to multi select for user-defined field {{udFieldsId}}.",
                    udFieldsId
                );

                await _userDefinedFieldsRepository.ConvertExistingEntityListDataFromSingleToMultiSelect(udFieldsId);
                await _userDefinedFieldsRepository.ConvertExistingEntityDataFromSingleToMultiSelect(udFieldsId);
                LogAdapter.Trace(
                    _logger,
                    $"Existing entity data converted from single select to multi select for user-defined field {{udFieldsId}}.",
                    udFieldsId
                );

                await _userDefinedFieldsRepository.ConvertExistingIssueListSearchDataFromSingleToMultiSelect(udFieldsId);
                await _userDefinedFieldsRepository.ConvertExistingIssueSearchDataFromSingleToMultiSelect(udFieldsId);
                LogAdapter.Trace(
                    _logger,
                    $"Existing search data converted from single select to multi select for user-defined field {{udFieldsId}}.",
                    udFieldsId
                );

                await _reportWriterRepository.ConvertExistingReportWriterDataFromSingleToMultiSelectUdf(udFieldsId);
                // Existing report writer data is converted before new report writer data is
                // created for the converted field, in that fixed order.
                await _reportWriterRepository.CreateNewReportWriterDataAfterConversionOfUdfFromSingleToMultiSelect(udFieldsId);
                LogAdapter.Trace(
                    _logger,
                    $"Existing Report Writer data converted from single select to multi select for user-defined field {{udFieldsId}}.",
                    udFieldsId
                );
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shared by both insert paths: it creates the field row and returns the identifier that
        /// the repository assigns, which every later insert step depends on.
        /// </summary>
        private async Task<int> InsertUserDefinedField(UserDefinedFieldBase userDefinedFieldToInsert, IUserIds initiatingUser)
        {
            int udFieldsIid = await _userDefinedFieldsRepository.Create(userDefinedFieldToInsert, initiatingUser.Id);
            LogAdapter.Trace(
                _logger,
                $"User-defined field `{{name}}` created with an ID of {{id}}.",
                userDefinedFieldToInsert.Name,
                udFieldsIid
            );
            return udFieldsIid;
        }

        /// <summary>
        /// Always inserts the field definition for issue forms. The field is placed on the default
        /// issue form only while the field count is below the limit.
        /// </summary>
        private async Task AddFieldToDefaultIssueForm(UserDefinedFieldBase userDefinedFieldToInsert, int udFieldsIid, IUserIds initiatingUser)
        {
            int issueFormFieldIid = await _customScreenRepository.InsertUserDefinedFieldDefinition(
                udFieldsIid, userDefinedFieldToInsert.KeyId, userDefinedFieldToInsert.Name, initiatingUser.Id);

            // The count is read after Create has already run in this transaction. For example, a
            // count of 499 places the field at the next display order, while a count of 500 only
            // logs the warning below.
            if (await _userDefinedFieldsRepository.GetUserDefinedFieldCount() < _maxDefaultIssueFormUdCount)
            {
                // The display order comes from the repository, so the new field takes the next
                // position after the existing default form fields.
                int nextDisplayOrder = await _customScreenRepository.GetNextDisplayOrderOnDefaultIssueForm();
                await _customScreenRepository.InsertUserDefinedFieldFormData(issueFormFieldIid, nextDisplayOrder, initiatingUser.Id);
                LogAdapter.Trace(
                    _logger,
                    $"User-defined field `{{name}}` added to default Issue Form with a display order of {{displayOrder}}.",
                    userDefinedFieldToInsert.Name,
                    nextDisplayOrder
                );
            }
            else
            {
                LogAdapter.Warn(
                    _logger,
                    $"User-defined field `{{name}}` not added to default Issue Form due to the max user-defined field count of {{maxCount}} being exceeded.",
                    userDefinedFieldToInsert.Name,
                    _maxDefaultIssueFormUdCount
                );
            }
        }

        /// <summary>
        /// Adds a report writer data set entry only when none exists yet for this field identifier,
        /// so running it again for the same identifier does not add a second entry.
        /// </summary>
        private async Task AddFieldToReportWriter(UserDefinedFieldBase userDefinedFieldToInsert, int udFieldsIid, IUserIds initiatingUser)
        {
            if (!await _reportWriterRepository.DoesUserDefinedFieldDefinitionExist(udFieldsIid))
            {
                // The current maximum report writer key for user-defined fields is read and passed
                // to the create call, which receives it as an argument alongside the field
                // identifier and KeyId.
                int maxUserDefinedFieldRwKey = await _reportWriterRepository.GetMaxUserDefinedFieldDataSetRwKeyId();
                await _reportWriterRepository.CreateDataSetEntryUserDefinedField(udFieldsIid, userDefinedFieldToInsert.KeyId, maxUserDefinedFieldRwKey, initiatingUser.Id);
                LogAdapter.Trace(
                    _logger,
                    $"User-defined field `{{name}}` added to Report Writer.",
                    userDefinedFieldToInsert.Name,
                    maxUserDefinedFieldRwKey
                );
            }
        }

        /// <summary>
        /// Rebuilds each incoming item with the new parent identifier, validates the whole list,
        /// and stores the items in one batch only if the response has no errors.
        /// </summary>
        private async Task AddListItems(List<CreateUdfListItem> listItemsToInsert, int parentUserDefinedFieldIid, ServiceLayerResponse response, IUserIds initiatingUser)
        {
            // Callers cannot know the parent identifier before the field is created, so it is
            // stamped on here. Any parent value supplied by the caller is discarded. Only the
            // copied properties survive; this rebinds the local parameter, and the caller's list
            // is left unchanged.
            listItemsToInsert = listItemsToInsert
                .Select(li => new CreateUdfListItem()
                {
                    ParentUserDefinedFieldIid = parentUserDefinedFieldIid,
                    Name = li.Name,
                    DisplayOrder = li.DisplayOrder,
                    ReferenceNumber = li.ReferenceNumber,
                    IsActive = li.IsActive,
                    TaskGroupIid = li.TaskGroupIid,
                }).ToList();
            // Validation runs on the rebuilt items, so rules that check the parent identifier see
            // the real one. Validation errors are added to the shared response, which the caller
            // then inspects.
            await response.AddValidationAsync(_udfListItemListValidator, listItemsToInsert);
            if (response.HasErrors)
            {
                return;
            }

            // An empty list that passes validation still reaches CreateMany, called with zero
            // items.
            await _udfListItemsRepository.CreateMany(listItemsToInsert, initiatingUser.Id);
        }

        #endregion
    }
}
