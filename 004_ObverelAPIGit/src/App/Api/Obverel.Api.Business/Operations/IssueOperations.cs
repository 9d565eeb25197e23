/*
 * Provides the business-layer operations on issues: fetching one issue, fetching several by
 * number, creating, updating and searching. Each public method packs a validation delegate with
 * its context, messages, categories, a data delegate, a result predicate and a description into a
 * QueryDataModelParameters object and hands it to the inherited QueryDataModelWithTracingAsync.
 * Reads and searches go through the issue-specific data model builder. Creates and updates run a
 * stored procedure inside a retried transaction, with parameter dictionaries built from the DTO by
 * two private helpers, including DataTable parameters for notes and user-defined fields. The
 * constructor expects the container's data model builder to be an IssueDataModelBuilder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using ObveRel.Common;
using ObveRel.Common.Interfaces;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// Generic arguments tie the base operations to the Issue data model and the IssueDTOBase
    /// family, so Container.DataModelBuilder and Container.Repository are the ones configured for
    /// issues.
    /// </summary>
    public class IssueOperations : BusinessLayerOperations<API.Data.Models.Models.IssueModels.Issue, IssueDTOBase>, IIssueBusinessLayerOperationsAsync
    {
        /// <summary>
        /// These strings become keys in the stored procedure parameter dictionaries, so renaming
        /// one changes which procedure parameter receives the value; ResultStatus, NewIssueNumber
        /// and NewFirstNoteID are seeded with DBNull, and NewIssueNumber is read back after the
        /// insert.
        /// </summary>
        private const string _storedProcedureInputParameterNameForIssueMethodTypeID = "IssueMethodID";
        private const string _storedProcedureInputParameterNameForCreateNoteTable = "CreateNoteTable";
        private const string _storedProcedureInputParameterNameForResultStatus = "ResultStatus";
        private const string _storedProcedureInputParameterNameForNewIssueNumber = "NewIssueNumber";
        private const string _storedProcedureInputParameterNameForIsOpen = "IsOpen";
        private const string _storedProcedureInputParameterNameForNewFirstNoteID = "NewFirstNoteID";
        private const string _issueStatusTextForStatusOpen = "Open";

        /// <summary>
        /// Static and named after the class's full type name, so every instance writes to the same
        /// trace source and listeners configured under that name receive all issue operation
        /// events, including each retry iteration.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(IssueOperations).FullName);

        /// <summary>
        /// Typed view of Container.DataModelBuilder, used for the issue-specific FindAsync,
        /// QueryAsync and SearchAsync calls; create, update and search validation go through
        /// Container.DataModelBuilder directly instead.
        /// </summary>
        private readonly IssueDataModelBuilder _issueDataModelBuilder;

        [UsedImplicitly]
        private bool _isDisposed;

        public IssueOperations(IBusinessOperationsDependencyContainer<API.Data.Models.Models.IssueModels.Issue, IssueDTOBase> container) : base(container)
        {
            // The "as" cast yields null when the container's builder is another type; construction
            // still succeeds, but FetchIssueForIssueNumberAsync, GetIssuesForIssueNumbersAsync and
            // SearchIssuesAsync dereference this field and would then throw a
            // NullReferenceException.
            _issueDataModelBuilder = Container.DataModelBuilder as IssueDataModelBuilder;
        }

        /// <summary>
        /// Builds the name-to-value map for the insert procedure from the DTO plus the executing
        /// user and execution-context method ID. The map is rebuilt on every call, so each retry of
        /// the create transaction gets fresh DataTables and fresh DBNull seeds rather than values
        /// left over from a failed attempt.
        /// </summary>
        private IDictionary<string, object> GenerateStoredProcedureParametersForCreateIssue(CreateIssueDTO createIssueDTO)
        {
            #region Create Note Table

            // Gets a DataTable for the [dbo].[CreateNoteTable] table type, shaped by the Globals
            // column generator; the table is passed even when there are no notes, so the parameter
            // is always present.
            DataTable createNoteDataTable = Container.Repository.GetDataTable("[dbo].[CreateNoteTable]", Globals.GenerateCreateNoteDataTable);

            if (createIssueDTO.Notes.IsNullOrEmpty() == false)
            {
                foreach (CreateNoteWithIssueDTO createNoteWithIssueDTO in createIssueDTO.Notes)
                {
                    // DataRowCollection.Add fills columns by position, so this argument order
                    // (creator, created date, text, private flag, rich-text flag) must match the
                    // column order the generator defines.
                    createNoteDataTable.Rows.Add(createNoteWithIssueDTO.CreatedBy,
                                                 createNoteWithIssueDTO.CreatedDate,
                                                 createNoteWithIssueDTO.NoteText,
                                                 createNoteWithIssueDTO.IsPrivate,
                                                 createNoteWithIssueDTO.IsRichText);
                }
            }

            #endregion Create Note Table

            #region Create Issue User Defined Field Set

            // Same DataTable pattern for user-defined fields, using the
            // [dbo].[IssueUserDefinedFieldTable] type shared with the update path.
            DataTable userDefinedFieldDataTable = Container.Repository.GetDataTable("[dbo].[IssueUserDefinedFieldTable]", Globals.GenerateCreateIssueUserDefinedFieldsDataTable);

            if (createIssueDTO.UserDefinedFields.IsNullOrEmpty() == false)
            {
                foreach (CreateIssueUserDefinedFieldDTO createIssueUserDefinedFieldDTO in createIssueDTO.UserDefinedFields)
                {
                    // The first column gets DBNull because a new issue has no number yet; the
                    // number is produced by the procedure and read back through NewIssueNumber.
                    // The field ID and value follow in positional column order.
                    userDefinedFieldDataTable.Rows.Add(DBNull.Value,
                                                       createIssueUserDefinedFieldDTO.UserDefinedFieldID,
                                                       createIssueUserDefinedFieldDTO.Value);
                }
            }

            #endregion Create Issue User Defined Field Set

            // A collection initializer calls Add for each entry, so two builder constants that
            // resolve to the same name would throw ArgumentException here. IsOpen is always true
            // for a new issue, and the last three entries only seed DBNull for values the
            // procedure fills in.
            return new Dictionary<string, object>
            {
                { StoredProcedureInputParameterNameForExecutingUserID, Container.UserExecutionContext.UserID },
                { _storedProcedureInputParameterNameForIssueMethodTypeID, Container.UserExecutionContext.ExecutionContextMethodID },
                { IssueDataModelBuilder.CreateIssueDTOOrganizationIDPropertyName, createIssueDTO.OrganizationID },
                { IssueDataModelBuilder.CreateIssueDTOSubmittedByPropertyName, createIssueDTO.SubmittedBy },
                { IssueDataModelBuilder.CreateIssueDTOSubmittedDatePropertyName, createIssueDTO.SubmittedDate },
                { IssueDataModelBuilder.CreateIssueDTOEnteredByPropertyName, createIssueDTO.EnteredBy },
                { IssueDataModelBuilder.CreateIssueDTOSubjectPropertyName, createIssueDTO.Subject },
                { IssueDataModelBuilder.CreateIssueDTOIssueTypeIDPropertyName, createIssueDTO.IssueTypeID },
                { IssueDataModelBuilder.CreateIssueDTOIssueSubTypeIDPropertyName, createIssueDTO.IssueSubTypeID },
                { IssueDataModelBuilder.CreateIssueDTOIssueSubType2IDPropertyName, createIssueDTO.IssueSubType2ID },
                { IssueDataModelBuilder.CreateIssueDTOIssueSubType3IDPropertyName, createIssueDTO.IssueSubType3ID },
                { IssueDataModelBuilder.CreateIssueDTOIssueSubType4IDPropertyName, createIssueDTO.IssueSubType4ID },
                { IssueDataModelBuilder.CreateIssueDTOAssetNumberPropertyName, createIssueDTO.AssetNumber },
                { IssueDataModelBuilder.CreateIssueDTOLocationIDPropertyName, createIssueDTO.LocationID },
                { IssueDataModelBuilder.CreateIssueDTOPriorityIDPropertyName, createIssueDTO.PriorityID },
                { _storedProcedureInputParameterNameForIsOpen, true },
                { IssueDataModelBuilder.CreateIssueDTOAssignedToPropertyName, createIssueDTO.AssignedTo },
                { IssueDataModelBuilder.CreateIssueDTOTargetDatePropertyName, createIssueDTO.TargetDate },
                { IssueDataModelBuilder.CreateIssueDTORequiredByDatePropertyName, createIssueDTO.RequiredByDate },
                { IssueDataModelBuilder.CreateIssueDTOProjectIDPropertyName, createIssueDTO.ProjectID },
                { IssueDataModelBuilder.CreateIssueDTOSubStatusIDPropertyName, createIssueDTO.SubStatusID },
                { IssueDataModelBuilder.CreateIssueDTONextActionToPropertyName, createIssueDTO.NextActionTo },
                { IssueDataModelBuilder.CreateIssueDTODescriptionPropertyName, createIssueDTO.Description },
                { IssueDataModelBuilder.CreateIssueDTOIsDescriptionRichTextPropertyName, createIssueDTO.IsDescriptionRichText },
                { IssueDataModelBuilder.CreateIssueDTODepartmentIDPropertyName, createIssueDTO.DepartmentID },
                { IssueDataModelBuilder.CreateIssueDTOClassIDPropertyName, createIssueDTO.ClassID },
                { IssueDataModelBuilder.CreateIssueDTOSpecialFunction1PropertyName, createIssueDTO.SpecialFunction1 },
                { IssueDataModelBuilder.CreateIssueDTOSpecialFunction2PropertyName, createIssueDTO.SpecialFunction2 },
                { IssueDataModelBuilder.CreateIssueDTOSpecialFunction3PropertyName, createIssueDTO.SpecialFunction3 },
                { IssueDataModelBuilder.CreateIssueDTOSpecialFunction4PropertyName, createIssueDTO.SpecialFunction4 },
                { IssueDataModelBuilder.CreateIssueDTOSpecialFunction5PropertyName, createIssueDTO.SpecialFunction5 },
                { IssueDataModelBuilder.CreateIssueDTOShouldNeverSendEmailForIssuePropertyName, createIssueDTO.ShouldNeverSendEmailForIssue },
                { IssueDataModelBuilder.CreateIssueDTOSeverityIDPropertyName, createIssueDTO.SeverityID },
                { "IssueUserDefinedFieldsTable", userDefinedFieldDataTable },
                { _storedProcedureInputParameterNameForCreateNoteTable, createNoteDataTable },
                { IssueDataModelBuilder.CreateIssueDTOShouldSuppressEmailForCreateOperationPropertyName, createIssueDTO.ShouldSuppressEmailForCreateOperation },
                { _storedProcedureInputParameterNameForResultStatus, DBNull.Value },
                { _storedProcedureInputParameterNameForNewIssueNumber, DBNull.Value },
                { _storedProcedureInputParameterNameForNewFirstNoteID, DBNull.Value }
            };
        }

        /// <summary>
        /// Builds the parameter map for the update procedure. Unlike the create map, it has no
        /// notes table, no method ID and no fixed IsOpen. Status, closing fields, cause, solution,
        /// response time and first-call resolution come straight from the DTO, and the issue number
        /// is included to identify the row.
        /// </summary>
        private IDictionary<string, object> GenerateStoredProcedureParametersForUpdateIssue(UpdateIssueDTO updateIssueDTO)
        {
            #region Create Issue User Defined Field Set

            // Uses the same table type as the create path; each row carries the issue number from
            // its own user-defined field DTO rather than from updateIssueDTO.IssueNumber.
            DataTable userDefinedFieldDataTable = Container.Repository.GetDataTable("[dbo].[IssueUserDefinedFieldTable]", Globals.GenerateCreateIssueUserDefinedFieldsDataTable);

            if (updateIssueDTO.UserDefinedFields.IsNullOrEmpty() == false)
            {
                foreach (UpdateIssueUserDefinedFieldDTO updateIssueUserDefinedFieldDTO in updateIssueDTO.UserDefinedFields)
                {
                    userDefinedFieldDataTable.Rows.Add(updateIssueUserDefinedFieldDTO.IssueNumber,
                                                       updateIssueUserDefinedFieldDTO.UserDefinedFieldID,
                                                       updateIssueUserDefinedFieldDTO.Value);
                }
            }

            #endregion Create Issue User Defined Field Set

            // Values are passed exactly as they sit on the DTO, including nulls, so a null
            // property reaches the procedure as whatever the repository maps null to; no defaults
            // are applied here.
            return new Dictionary<string, object>
            {
                { StoredProcedureInputParameterNameForExecutingUserID, Container.UserExecutionContext.UserID },
                { IssueDataModelBuilder.UpdateIssueDTOIssueNumberPropertyName, updateIssueDTO.IssueNumber },
                { IssueDataModelBuilder.UpdateIssueDTOSubjectPropertyName, updateIssueDTO.Subject },
                { IssueDataModelBuilder.UpdateIssueDTOIssueTypeIDPropertyName, updateIssueDTO.IssueTypeID },
                { IssueDataModelBuilder.UpdateIssueDTOIssueSubTypeIDPropertyName, updateIssueDTO.IssueSubTypeID },
                { IssueDataModelBuilder.UpdateIssueDTOAssetNumberPropertyName, updateIssueDTO.AssetNumber },
                { IssueDataModelBuilder.UpdateIssueDTOLocationIDPropertyName, updateIssueDTO.LocationID },
                { IssueDataModelBuilder.UpdateIssueDTOPriorityIDPropertyName, updateIssueDTO.PriorityID },
                { IssueDataModelBuilder.UpdateIssueDTOStatusPropertyName, updateIssueDTO.Status },
                { IssueDataModelBuilder.UpdateIssueDTOAssignedToPropertyName, updateIssueDTO.AssignedTo },
                { IssueDataModelBuilder.UpdateIssueDTOTargetDatePropertyName, updateIssueDTO.TargetDate },
                { IssueDataModelBuilder.UpdateIssueDTORequiredByDatePropertyName, updateIssueDTO.RequiredByDate },
                { IssueDataModelBuilder.UpdateIssueDTOProjectIDPropertyName, updateIssueDTO.ProjectID },
                { IssueDataModelBuilder.UpdateIssueDTOSubStatusIDPropertyName, updateIssueDTO.SubStatusID },
                { IssueDataModelBuilder.UpdateIssueDTOCauseIDPropertyName, updateIssueDTO.CauseID },
                { IssueDataModelBuilder.UpdateIssueDTOOrganizationIDPropertyName, updateIssueDTO.OrganizationID },
                { IssueDataModelBuilder.UpdateIssueDTOSubmittedByPropertyName, updateIssueDTO.SubmittedBy },
                { IssueDataModelBuilder.UpdateIssueDTONextActionToPropertyName, updateIssueDTO.NextActionTo },
                { IssueDataModelBuilder.UpdateIssueDTOIssueSolutionPropertyName, updateIssueDTO.IssueSolution },
                { IssueDataModelBuilder.UpdateIssueDTODescriptionPropertyName, updateIssueDTO.Description },
                { IssueDataModelBuilder.UpdateIssueDTOIsDescriptionRichTextPropertyName, updateIssueDTO.IsDescriptionRichText },
                { IssueDataModelBuilder.UpdateIssueDTODepartmentIDPropertyName, updateIssueDTO.DepartmentID },
                { IssueDataModelBuilder.UpdateIssueDTOIssueSubType2IDPropertyName, updateIssueDTO.IssueSubType2ID },
                { IssueDataModelBuilder.UpdateIssueDTOIssueSubType3IDPropertyName, updateIssueDTO.IssueSubType3ID },
                { IssueDataModelBuilder.UpdateIssueDTOIssueSubType4IDPropertyName, updateIssueDTO.IssueSubType4ID },
                { IssueDataModelBuilder.UpdateIssueDTOClosedByPropertyName, updateIssueDTO.ClosedBy },
                { IssueDataModelBuilder.UpdateIssueDTOClosedDatePropertyName, updateIssueDTO.ClosedDate },
                { IssueDataModelBuilder.UpdateIssueDTOShouldNeverSendEmailForIssuePropertyName, updateIssueDTO.ShouldNeverSendEmailForIssue },
                { IssueDataModelBuilder.UpdateIssueDTOClassIDPropertyName, updateIssueDTO.ClassID },
                { IssueDataModelBuilder.UpdateIssueDTOSpecialFunction1PropertyName, updateIssueDTO.SpecialFunction1 },
                { IssueDataModelBuilder.UpdateIssueDTOSpecialFunction2PropertyName, updateIssueDTO.SpecialFunction2 },
                { IssueDataModelBuilder.UpdateIssueDTOSpecialFunction3PropertyName, updateIssueDTO.SpecialFunction3 },
                { IssueDataModelBuilder.UpdateIssueDTOSpecialFunction4PropertyName, updateIssueDTO.SpecialFunction4 },
                { IssueDataModelBuilder.UpdateIssueDTOSpecialFunction5PropertyName, updateIssueDTO.SpecialFunction5 },
                { "IssueUserDefinedFieldsTable", userDefinedFieldDataTable },
                { IssueDataModelBuilder.UpdateIssueDTOShouldSuppressEmailForUpdateOperationPropertyName, updateIssueDTO.ShouldSuppressEmailForUpdateOperation },
                { IssueDataModelBuilder.UpdateIssueDTOSeverityIDPropertyName, updateIssueDTO.SeverityID },
                { IssueDataModelBuilder.UpdateIssueDTOResponseTimePropertyName, updateIssueDTO.ResponseTime },
                { IssueDataModelBuilder.UpdateIssueDTOIsFirstCallResolutionPropertyName, updateIssueDTO.IsFirstCallResolution}
            };
        }

        /// <summary>
        /// Validates a ReadIssueDTO that carries only the number, under the IssueReadOne context,
        /// then loads it with FindAsync, optionally including notes. The predicate flags a null
        /// result, paired with the could-not-be-retrieved message and the ProcessingFailure
        /// category; the number is formatted with the invariant culture so message text does not
        /// depend on the thread's culture.
        /// </summary>
        public virtual async Task<ReadIssueDTO> FetchIssueForIssueNumberAsync(int issueNumber, bool canIncludeNotes)
        {
            return await QueryDataModelWithTracingAsync(
                new QueryDataModelParameters<ReadIssueDTO>(_traceSource,
                                                  () => _issueDataModelBuilder.ValidateDataModelAsync(
                                                                new ReadIssueDTO
                                                                {
                                                                    IssueNumber = issueNumber
                                                                },
                                                                Globals.ValidationContext.IssueReadOne),
                                                  ApplicationResourceManager.RequestedEntityDoesNotExistInRepositoryValidationMessage,
                                                  DTOValidationResult.Categories.Read,
                                                  () => issueNumber.ToString(CultureInfo.InvariantCulture),
                                                  () => _issueDataModelBuilder.FindAsync(issueNumber, canIncludeNotes),
                                                  queryResult => queryResult is null,
                                                    ApplicationResourceManager.EntityDataCouldNotBeRetrievedValidationMessage,
                                                    DTOValidationResult.Categories.ProcessingFailure,
                                                    () => issueNumber.ToString(CultureInfo.InvariantCulture),
                                                    "Issue for Issue Number"));
        }

        /// <summary>
        /// Validates the whole number collection under the IssueQuery context, then loads the
        /// matches with QueryAsync. The predicate flags both null and empty results. The awaited
        /// sequence is wrapped as a full-results container together with a filter description and a
        /// sort description.
        /// </summary>
        public virtual async Task<IQueryResultsContainer<ReadIssueDTO>> GetIssuesForIssueNumbersAsync(IReadOnlyCollection<int> issueNumbers, bool canIncludeNotes = false)
        {
            // For numbers 12 and 40, the filter text becomes "IssueNumber IN (" followed by both
            // numbers joined by DelimitedTextIfNonNull and ")", and the sort text is "IssueNumber
            // ASC". These strings describe the query and are passed to CreateForFullResultsQuery,
            // not executed here.
            return QueryResultsContainer<ReadIssueDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(
                    new QueryDataModelParameters<IEnumerable<ReadIssueDTO>>(_traceSource,
                                                                  () => _issueDataModelBuilder.ValidateDataModelAsync(issueNumbers, Globals.ValidationContext.IssueQuery),
                                                                  ApplicationResourceManager.AttemptValidationStatusForPerformRequestedOperationValidationMessage,
                                                                  DTOValidationResult.Categories.Read,
                                                                  () => Globals.EntityName.Issue.ToString(),
                                                                  () => _issueDataModelBuilder.QueryAsync(issueNumbers, canIncludeNotes),
                                                                  queryResult => queryResult is null || queryResult.Any() == false,
                                                                    ApplicationResourceManager.NoEntityDataPassedConnectionCriteriaValidationMessage,
                                                                    DTOValidationResult.Categories.ProcessingFailure,
                                                                    () => issueNumbers.DelimitedTextIfNonNull(),
                                                                    "Issues for Issue Number List")),
                $"{nameof(ReadIssueDTO.IssueNumber)} IN ({issueNumbers.DelimitedTextIfNonNull()})",
                $"{nameof(ReadIssueDTO.IssueNumber)} ASC");
        }

        /// <summary>
        /// Returns the new issue number, or null when the number read back from the procedure is
        /// zero or negative. For example, a read-back value of 1057 returns 1057, and 0 returns
        /// null.
        /// </summary>
        public virtual async Task<int?> CreateIssueAsync(CreateIssueDTO createIssueDTO)
        {
            // Validation uses the IssueCreate context before the transaction delegate is supplied.
            // The data step is the whole retry loop, so the predicate sees only the number
            // produced by the attempt that finished.
            int newIssueNumber = await QueryDataModelWithTracingAsync(
                new QueryDataModelParameters<int>(_traceSource,
                                                  () => Container.DataModelBuilder.ValidateDataModelAsync(createIssueDTO, Globals.ValidationContext.IssueCreate),
                                                  ApplicationResourceManager.AttemptValidationStatusForPerformRequestedOperationValidationMessage,
                                                  DTOValidationResult.Categories.Read,
                                                  () => Globals.EntityName.Issue.ToString(),
                                                  () => Container.Repository.ExecuteTransactionWithRetryLoopAsync(
                                                        async () =>
                                                        {
                                                            // Logged at the start of each iteration, so a create
                                                            // that needed retries shows one entry per attempt in
                                                            // the trace output.
                                                            _traceSource.TraceEvent(TraceEventType.Information, CommonSettings.Default.GenericTraceSourceEventID, Utilities.TraceTextWithThreadIDGenerator("Executing transaction loop iteration for CreateIssueAsync."));

                                                            // Enlists the procedure call in the loop's
                                                            // transaction, with an isolation level read from
                                                            // settings that is separate from the level used for
                                                            // updates.
                                                            var unitOfWorkOptions = API.Data.Models.Repository.UnitOfWorkOptions.Create(
                                                                                        API.Data.Models.Repository.UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.EnlistForTransaction,
                                                                                        CommonSettings.Default.TransactionIsolationLevelForCreateIssue);

                                                            // The untyped result is cast to
                                                            // CreateIssueStoredProcedureResults, and
                                                            // NewIssueNumber is read as int from the executed
                                                            // procedure's parameters; the DBNull seed from the
                                                            // parameter builder is what goes in, and this read
                                                            // is the only value the method takes back out.
                                                            var newIssueNumberResult = ((CreateIssueStoredProcedureResults) await Container.Repository.ExecuteStoredProcedureAsync<CreateIssueStoredProcedureResults>(CommonSettings.Default.InsertIssueStoredProcedureName,
                                                                                                                                                    GenerateStoredProcedureParametersForCreateIssue(createIssueDTO),
                                                                                                                                                    unitOfWorkOptions,
                                                                                                                                                    false)).StoredProcedure.GetParameterValue<int>(_storedProcedureInputParameterNameForNewIssueNumber);

                                                            return newIssueNumberResult;
                                                        },
                                                        CommonSettings.Default.CreateIssueTransactionRetryAttempts,
                                                        CommonSettings.Default.CreateIssueTransactionRetryDelayInMilliseconds),
                                                  queryResult => queryResult <= 0,//Has a value of zero if the creation failed and we just return.
                                                    ApplicationResourceManager.MissingValidationResultsForPossiblePassBusinessRulesValidationMessage,
                                                    DTOValidationResult.Categories.Read,
                                                    () => Globals.EntityName.Issue.ToString(),
                                                    "Issue Creation"));

            // Traced even when the number is zero or negative, so a failed create still leaves its
            // value in the log.
            _traceSource.TraceEvent(TraceEventType.Information, CommonSettings.Default.GenericTraceSourceEventID, Utilities.TraceTextWithThreadIDGenerator("IssueNumber for CreateIssueAsync:  " + newIssueNumber.ToString(CultureInfo.InvariantCulture)));

            // The cast to int? is needed so the conditional's two branches share a type; zero and
            // negative values both collapse to null.
            return newIssueNumber <= 0
                        ? (int?)null
                        : newIssueNumber;
        }

        /// <summary>
        /// Returns the DTO's own issue number after the update runs; the procedure's outcome is not
        /// read back.
        /// </summary>
        public virtual async Task<int?> UpdateIssueAsync(UpdateIssueDTO updateIssueDTO)
        {
            // Captured before the loop so the transaction delegate and the final trace use the
            // same value. It must have a value by the time the delegate runs, because
            // Nullable.Value throws InvalidOperationException on null.
            int? issueNumber = updateIssueDTO.IssueNumber;

            // Validation uses the IssueUpdateOne context. The awaited result is discarded; the
            // method relies on the call to complete rather than on its value.
            await QueryDataModelWithTracingAsync(
                new QueryDataModelParameters<int>(_traceSource,
                                                  () => Container.DataModelBuilder.ValidateDataModelAsync(updateIssueDTO, Globals.ValidationContext.IssueUpdateOne),
                                                  ApplicationResourceManager.AttemptValidationStatusForPerformRequestedOperationValidationMessage,
                                                  DTOValidationResult.Categories.Read,
                                                  () => Globals.EntityName.Issue.ToString(),
                                                  () => Container.Repository.ExecuteTransactionWithRetryLoopAsync(
                                                        async () =>
                                                        {
                                                            _traceSource.TraceEvent(TraceEventType.Information, CommonSettings.Default.GenericTraceSourceEventID, Utilities.TraceTextWithThreadIDGenerator("Executing transaction loop iteration for UpdateIssueAsync."));

                                                            var unitOfWorkOptions = API.Data.Models.Repository.UnitOfWorkOptions.Create(
                                                                                        API.Data.Models.Repository.UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.EnlistForTransaction,
                                                                                        CommonSettings.Default.TransactionIsolationLevelForUpdateIssue);

                                                            // The update procedure returns no result set, so
                                                            // nothing is read back; success depends on the
                                                            // repository and retry loop finishing.
                                                            await Container.Repository.ExecuteStoredProcedureWithoutResultsetAsync(CommonSettings.Default.UpdateIssueStoredProcedureName,
                                                                                                                                    GenerateStoredProcedureParametersForUpdateIssue(updateIssueDTO),
                                                                                                                                    unitOfWorkOptions);

                                                            // The predicate below tests this value, which is the
                                                            // caller's number and not anything produced by the
                                                            // procedure, so it only flags a zero or negative
                                                            // input number.
                                                            return issueNumber.Value;
                                                        },
                                                        CommonSettings.Default.UpdateIssueTransactionRetryAttempts,
                                                        CommonSettings.Default.UpdateIssueTransactionRetryDelayInMilliseconds),
                                                  queryResult => queryResult <= 0,//Has a value of zero if the update failed and we just return.
                                                    ApplicationResourceManager.MissingValidationResultsForPossiblePassBusinessRulesValidationMessage,
                                                    DTOValidationResult.Categories.Read,
                                                    () => Globals.EntityName.Issue.ToString(),
                                                    "Issue Update"));

            // Reads issueNumber.Value again, with the same requirement that the DTO's number is
            // non-null.
            _traceSource.TraceEvent(TraceEventType.Information, CommonSettings.Default.GenericTraceSourceEventID, Utilities.TraceTextWithThreadIDGenerator("IssueNumber for UpdateIssueAsync:  " + issueNumber.Value.ToString(CultureInfo.InvariantCulture)));

            return issueNumber;
        }

        /// <summary>
        /// Validates the search DTO under the IssueSearch context and runs SearchAsync, passing the
        /// shared trace source. The predicate flags a null container, a null collection or a
        /// collection with zero items. The entity name reported is Query rather than Issue.
        /// </summary>
        public virtual async Task<IQueryResultsContainer<ReadIssueDTO>> SearchIssuesAsync(SearchIssueDTO searchIssueDTO)
        {
            return await QueryDataModelWithTracingAsync(
                new QueryDataModelParameters<IQueryResultsContainer<ReadIssueDTO>>(_traceSource,
                                                                  () => Container.DataModelBuilder.ValidateDataModelAsync(searchIssueDTO, Globals.ValidationContext.IssueSearch),
                                                                  ApplicationResourceManager.AttemptValidationStatusForPerformRequestedOperationValidationMessage,
                                                                  DTOValidationResult.Categories.Read,
                                                                  () => Globals.EntityName.Query.ToString(),
                                                                  () => _issueDataModelBuilder.SearchAsync(searchIssueDTO, _traceSource),
                                                                  queryResult => queryResult is null || queryResult.Collection is null || queryResult.Collection.Count == 0,
                                                                    ApplicationResourceManager.NoEntityDataPassedSearchCriteriaValidationMessage,
                                                                    DTOValidationResult.Categories.ProcessingFailure,
                                                                    () => $"[{string.Join(" | ", searchIssueDTO.QuerySetDefinitions.Select(qsd => string.Join(", ", qsd.QuerySetExpressions.Select(qse => qse.FieldName))))}]",
                                                                    "Issues for Issue Search"));
        }

        /// <summary>
        /// Records the disposed state before handing the rest of the disposal to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _isDisposed = true;

            base.Dispose(disposing);
        }
    }
}
