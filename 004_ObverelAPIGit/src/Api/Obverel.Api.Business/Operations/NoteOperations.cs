/*
 * Serves note lookups and note creation for the business layer by handing each request to the
 * inherited QueryDataModelWithTracingAsync helper. Each public method gives that helper a
 * validation step, a query, a check that decides whether the query result counts as a failure, and
 * the resource strings and subject text used to describe a failure. Lookups go through the note
 * data model builder taken from the dependency container. Creation instead runs an insert stored
 * procedure through the container's repository inside a transaction retry loop and reads the new
 * NoteID back from the procedure's parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Models.NoteModels;
using Obverel.API.Data.Models.Repository;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using ObveRel.Common;

namespace Obverel.BusinessLogic
{
#pragma warning disable 618
#pragma warning disable 1591
	public class NoteOperations : BusinessLayerOperations<Note, ReadNoteDTO>, INoteBusinessLayerOperationsAsync
	{
		#region Fields

		/// <summary>
		/// One trace source is shared by all instances and is named after the class's full type
		/// name.
		/// </summary>
		private static readonly TraceSource _traceSource = new TraceSource(typeof(NoteOperations).FullName);

		private const string _storedProcedureInputParameterNameForIsFirstNote = "IsFirstNote";
		private const string _storedProcedureInputParameterNameForShouldExecuteSubstatusRules = "ShouldExecuteSubstatusRules";

		private readonly NoteDataModelBuilder _noteDataModelBuilder;

		[UsedImplicitly] private bool _isDisposed;

		#endregion Fields

		#region Constructors

		public NoteOperations(IBusinessOperationsDependencyContainer<Note, ReadNoteDTO> container)
			: base(container)
		{
			// The container's builder must be a NoteDataModelBuilder; with any other type, the as
			// cast leaves this field null and every later builder call fails.
			_noteDataModelBuilder = container.DataModelBuilder as NoteDataModelBuilder;
		}

		#endregion Constructors

		#region Private Methods

		/// <summary>
		/// Keys are the insert procedure's parameter names, some of them taken from the DTO
		/// property-name constants on NoteDataModelBuilder. The executing user always comes from
		/// the current execution context, not from the DTO. ShouldExecuteSubstatusRules is always
		/// sent as true, and IsFirstNote is false unless the caller passes true.
		/// </summary>
		private IDictionary<string, object> GenerateStoredProcedureParametersForDefineNote(CreateNoteDTO noteDTO, bool isFirstNote = false)
		{
			return new Dictionary<string, object>
			{
				{ StoredProcedureInputParameterNameForExecutingUserID, Container.UserExecutionContext.UserID },
				{
					NoteDataModelBuilder.CreateNoteDTOCreatedByPropertyName, noteDTO.CreatedBy
				},
				{
					NoteDataModelBuilder.CreateNoteDTOIssueNumberPropertyName, noteDTO.IssueNumber
				},
				{
					NoteDataModelBuilder.CreateNoteDTOIsPrivatePropertyName, noteDTO.IsPrivate
				},
				{
					_storedProcedureInputParameterNameForIsFirstNote, isFirstNote
				},
				{
					NoteDataModelBuilder.CreateNoteDTOIsRichTextPropertyName, noteDTO.IsRichText
				},
				{
					NoteDataModelBuilder.CreateNoteDTONoteTextPropertyName, noteDTO.NoteText
				},
				{
					NoteDataModelBuilder.CreateNoteDTOShouldSuppressEmailForCreateOperationPropertyName, noteDTO.ShouldSuppressEmailForCreateOperation
				},
				{
					_storedProcedureInputParameterNameForShouldExecuteSubstatusRules, true
				},
				{
					NoteDataModelBuilder.CreateNoteDTOCreatedDatePropertyName, noteDTO.CreatedDate
				}
			};
		}

		#endregion Private Methods

		#region Public Methods

		/// <exception cref="BusinessLogicException" accessor="get">Thrown if no <see cref="Note"/> entity exists with a a NoteID equal to noteID.</exception>
		public async Task<ReadNoteDTO> FetchNoteForNoteIDAsync(int noteID)
		{
			// The validation DTO carries only NoteID and is checked in the DTOBusinessLogic
			// context. The invariant-culture ToString keeps the subject free of culture
			// formatting, so 12345 is always written as "12345". Only a null fetch result counts
			// as a failure.
			ReadNoteDTO result = await QueryDataModelWithTracingAsync(new QueryDataModelParameters<ReadNoteDTO>(
				_traceSource, // source
				() => _noteDataModelBuilder.ValidateDataModelAsync(new ReadNoteDTO {NoteID = noteID}, Globals.ValidationContext.DTOBusinessLogic), // validationSource
				ApplicationResourceManager.ResourceString.errorMessageNotesLabelFull,
				DTOValidationResult.Categories.Retrieval,
				() => noteID.ToString(CultureInfo.InvariantCulture), // validationSubjectSource
				() => _noteDataModelBuilder.FetchAsync(noteID), // queryFunction
				(ReadNoteDTO queryResult) => queryResult == null, // queryResultFailureCheckFunction
				ApplicationResourceManager.ResourceString.errorMessageNotesLabelFull,
				DTOValidationResult.Categories.Retrieval,
				() => noteID.ToString(CultureInfo.InvariantCulture), // failureConditionParameterSource
				"Note for Note ID"), // invalidParameters arguments
				"FetchNoteForNoteIDAsync");

			return result;
		}

		/// <exception cref="BusinessLogicException" accessor="get">Thrown if no <see cref="Note"/> entities can be found with an issueNumber equal to issueNumber.</exception>
		public async Task<QueryResultsContainer<ReadNoteDTO>> GetNotesForIssueNumberAsync(int issueNumber)
		{
			// A null result and an empty sequence are both treated as failures. An issue with no
			// notes therefore takes the failure path instead of returning an empty container.
			IEnumerable<ReadNoteDTO> result = await QueryDataModelWithTracingAsync(new QueryDataModelParameters<IEnumerable<ReadNoteDTO>>(
				_traceSource,
				() => _noteDataModelBuilder.ValidateDataModelAsync(new ReadNoteDTO {IssueNumber = issueNumber}, Globals.ValidationContext.IssueNumberLookup), // validationSource
				ApplicationResourceManager.ResourceString.errorMessageNotesForIssueNumberCannotBeFound,
				DTOValidationResult.Categories.Retrieval,
				() => issueNumber.ToString(CultureInfo.InvariantCulture), // validationSubjectSource
				() => _noteDataModelBuilder.QueryAsync(issueNumber), // queryFunction
				queryResult => queryResult == null || !queryResult.Any(), // queryResultFailureCheckFunction
				ApplicationResourceManager.ResourceString.errorMessageNotesForIssueNumberCannotBeFound,
				DTOValidationResult.Categories.Retrieval,
				() => issueNumber.ToString(CultureInfo.InvariantCulture), // failureConditionParameterSource
				"Notes for Issue Number"), // invalidParameters arguments
				"GetNotesForIssueNumberAsync");

			// The filter description states the query that was run; for issue 57 it reads
			// "IssueNumber == 57".
			return QueryResultsContainer<ReadNoteDTO>.CreateForFullResultsQuery(result, $"{nameof(ReadNoteDTO.IssueNumber)} == {issueNumber.ToString(CultureInfo.InvariantCulture)}");
		}

		/// <exception cref="BusinessLogicException" accessor="get">Thrown if the newly created <see cref="Note"/> entity cannot be resolved by the DataModelBuilder.</exception>
		public async Task<int?> CreateNoteAsync(CreateNoteDTO noteDTO, bool isFirstNote = false)
		{
			// Structural validation runs on the full DTO before the insert. The query is the whole
			// retry loop, with attempt count and delay read from settings, so the failure check
			// sees only the ID from the final attempt.
			int newlyCreatedNoteId = await QueryDataModelWithTracingAsync(new QueryDataModelParameters<int>(
				_traceSource,
				() => _noteDataModelBuilder.ValidateDataModelAsync(noteDTO, Globals.ValidationContext.StructuralValidation), // validationSource
				ApplicationResourceManager.ResourceString.errorMessageModelFullCollectionFormat,
				DTOValidationResult.Categories.Creation,
				() => Globals.EntityName.Note.ToString(), // validationSubjectSource
				() => Container.Repository.ExecuteTransactionWithRetryLoopAsync(async () =>
				{
					// Writes one trace entry per attempt, so retries show up in the trace.
					_traceSource.TraceEvent(TraceEventType.Information, CommonSettings.Default.GenericTraceSourceEventID, Domain.Common.Utilities.Utilities.TraceTextWithThreadIDGenerator("Executing transaction loop iteration for CreateNoteAsync."));
					// Each attempt builds new unit-of-work options that enlist in a transaction at
					// the isolation level configured for note creation.
					UnitOfWorkOptions uow = UnitOfWorkOptions.Create(UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.Enlist, CommonSettings.Default.TransactionIsolationLevelForCreateNote);
					StoredProcedureExecutionResults<decimal> sprocResults = await Container.Repository.ExecuteStoredProcedureAsync<decimal>(CommonSettings.Default.InsertNoteWithChunkingStoredProcedureName, GenerateStoredProcedureParametersForDefineNote(noteDTO, isFirstNote), uow);
					// The parameter name comes from the ReadNoteDTO.NoteID member name, so it is
					// "NoteID", and its value is read as an int.
					return sprocResults.StoredProcedure.GetParameterValue<int>(StaticReflection.GetMemberName<ReadNoteDTO>(x => x.NoteID));
				},
					CommonSettings.Default.CreateNoteTransactionRetryAttempts, CommonSettings.Default.CreateNoteTransactionRetryDelayInMilliseconds), // queryFunction
				queryResult => queryResult <= 0, // queryResultFailureCheckFunction
				ApplicationResourceManager.ResourceString.errorMessageUnableToCreateModelFormat,
				DTOValidationResult.Categories.Creation,
				() => Globals.EntityName.Note.ToString(), // failureConditionParameterSource
				"Note Creation"), // invalidParameters arguments
				"CreateNoteAsync");

			// Turns a non-positive ID into null: 0 or -1 gives null, 42 gives 42.
			return newlyCreatedNoteId <= 0 ? (int?) null : newlyCreatedNoteId;
		}

		#endregion Public Methods

		#region Disposal

		protected override void Dispose(bool disposing)
		{
			// The flag is set before the base class disposes.
			_isDisposed = true;

			base.Dispose(disposing);
		}

		#endregion Disposal
	}
#pragma warning restore 1591
#pragma warning restore 618
}
