/*
 * Validates note DTOs and reads notes through stored procedures. Callers pass a note DTO and a
 * validation context to the note-specific ValidateDataModelAsync overload. It picks one private
 * validator, which adds entries to a shared DTOValidationResults: field checks come first, then a
 * repository existence lookup for the issue and/or user, and the read-by-issue check goes through
 * a cache. RebuildAsync, QueryAsync and FetchAsync each build a parameter dictionary keyed by
 * reflected property names and run a named stored procedure with the same unit-of-work options.
 * The base class's object-typed validate and query entry points throw, so all real work goes
 * through the typed overloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Obverel.API.Data.Models.Models.NoteModels;
using Obverel.API.Data.Models.Repository;
using Obverel.API.Data.Models.CacheManagement;
using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using System.Globalization;

namespace Obverel.DataModels
{
    #region Class: NoteDataModelBuilder

    /// <summary>
    /// Builder for notes whose reads return ReadNoteDTO; the generic Note argument also types the
    /// dependency container whose Repository runs every stored procedure here.
    /// </summary>
    public class NoteDataModelBuilder : DataModelBuilderBase<ReadNoteDTO, Note>
    {
        #region Constructors
        
        public NoteDataModelBuilder(
            IDataModelBuilderDependencyContainer<Note> dataModelBuilderDependencyContainer,
            IMapper mapper) :

            base(dataModelBuilderDependencyContainer, mapper)
        {

        }

        #endregion

        #region Private Validation Methods

        /// <summary>
        /// Read-by-id rule: a note id of zero or below is reported under the NoteID property name;
        /// no database lookup is made for this context.
        /// </summary>
        private void ValidateForReadForNoteID(ReadNoteDTO noteDTO, DTOValidationResults validationResults)
        {
            ValidateProperty(
                noteDTO,
                dto => dto.NoteID > 0,
                validationResults,
                ApplicationResourceManager.ResourceString.NOTE_ID_CANNOT_BE_BLANK_ON_READ,
                ReadNoteDTONoteIDPropertyName);
        }

        /// <summary>
        /// Read-by-issue rule, in two stages: a non-positive issue number is reported at once with
        /// the number itself as the detail (for example -3 yields detail "-3"), and only a positive
        /// number goes on to the existence lookup.
        /// </summary>
        private void ValidateForReadForIssueNumber(ReadNoteDTO noteDTO, DTOValidationResults validationResults)
        {
            if (noteDTO.IssueNumber <= 0)
            {
                validationResults.ValidationResults.Add(
                    new DTOValidationResult(
                        DTOValidationResult.Categories.All,
                        DTOValidationResult.Severities.Error,
                        ApplicationResourceManager.ResourceString.NOTE_INVALID_ISSUE_NUMBER,
                        noteDTO.IssueNumber.ToString(CultureInfo.InvariantCulture)));
            }
            else
            {
                // The cache key embeds the invariant-culture issue number, so each issue gets its
                // own entry (issue 42 maps to a key ending in "-42"), and a repeat within the
                // expiration window reuses the stored answer rather than querying again; an issue
                // added or removed meanwhile is not seen until the entry expires.
                EntityExistenceCheckResults results =
                    CacheManagement.RetrieveFromCache(
                        new CacheManagementSettings<EntityExistenceCheckResults>(
                            () =>
                                $@"ValidateForReadForIssueNumber-For-IssueNumber-{
                                    noteDTO.IssueNumber.ToString(CultureInfo.InvariantCulture)}",
                            settings: null,
                            cacheValueGeneratorAsync:
                            async() =>
                            {
                                // Only IssueNumber is set, so this lookup concerns the issue
                                // alone; the user-related result is not consulted here.
                                EntityExistenceCheckParametersModel p = new EntityExistenceCheckParametersModel
                                {
                                    IssueNumber = noteDTO.IssueNumber
                                };

                                return await ValidateExistence(p);
                            },
                            cacheExpirationTimeSpanGenerator: CacheManagement.FiveMinuteCacheExiprationGenerator
                        )
                    );

                // A missing issue is recorded as a business-rule error rather than the All
                // category used for a bad number, which keeps format problems and lookup failures
                // apart.
                if (!results.DoesIssueNumberExist)
                {
                    validationResults.ValidationResults.Add(
                        new DTOValidationResult(
                            DTOValidationResult.Categories.ModelInstanceBusinessRule,
                            DTOValidationResult.Severities.Error,
                            ApplicationResourceManager.ResourceString.ISSUE_DOES_NOT_EXIST,
                            noteDTO.IssueNumber.ToString(CultureInfo.InvariantCulture)));
                }
            }
        }
        
        /// <summary>
        /// Validation for adding a note to an existing issue; unlike the with-issue variant it also
        /// requires a positive issue number and checks that the issue exists.
        /// </summary>
        private async Task ValidateForCreate(CreateNoteDTO createNoteDTO, DTOValidationResults validationResults)
        {
            // Each lambda states the condition the DTO must meet, paired with the message and the
            // property name to report against.
            ValidateProperty(
                createNoteDTO,
                dto => dto.IssueNumber > 0,
                validationResults,
                ApplicationResourceManager.ResourceString.IsRequired,
                CreateNoteDTOIssueNumberPropertyName);

            ValidateProperty(
                createNoteDTO,
                dto => dto.CreatedDate.HasValue,
                validationResults,
                ApplicationResourceManager.ResourceString.IsRequired,
                CreateNoteDTOCreatedDatePropertyName);

            // Empty text fails here, but whitespace-only text passes, because NullOrEmpty is used
            // rather than the NullOrWhiteSpace check applied to CreatedBy.
            ValidateProperty(
                createNoteDTO,
                dto => !string.IsNullOrEmpty(dto.NoteText),
                validationResults,
                ApplicationResourceManager.ResourceString.IsRequired,
                CreateNoteDTONoteTextPropertyName);

            // Over-length text gives only a Warning, not an Error, and the comparison is strict:
            // with a maximum of 10, text of 10 characters passes and 11 warns. The null guard
            // keeps a missing text from throwing here, since the required check above already
            // reports it.
            if (createNoteDTO.NoteText != null &&
                createNoteDTO.NoteText.Length > CommonSettings.Default.MaximumCharacterCountForNoteText)
                validationResults.ValidationResults.Add(
                    new DTOValidationResult(
                        DTOValidationResult.Categories.All,
                        DTOValidationResult.Severities.Warning,
                        ApplicationResourceManager.ResourceString.NOTE_REACHED_MAXIMUM_CAPACITY));

            ValidateProperty(
                createNoteDTO,
                dto => !string.IsNullOrWhiteSpace(dto.CreatedBy),
                validationResults,
                ApplicationResourceManager.ResourceString.IsRequired,
                CreateNoteDTOCreatedByPropertyName);

            // The existence lookup runs even when the field checks above failed, so an issue
            // number of 0 or a blank CreatedBy still goes to the repository and can add a second
            // error for the same field.
            EntityExistenceCheckParametersModel existenceCheckParameters = new EntityExistenceCheckParametersModel
            {
                IssueNumber = createNoteDTO.IssueNumber,
                UserID = createNoteDTO.CreatedBy
            };

            // Both flags come from one lookup; a missing user and a missing issue are each
            // reported, so one DTO can collect both errors.
            EntityExistenceCheckResults existenceCheckResults = await ValidateExistence(existenceCheckParameters);

            if (!existenceCheckResults.DoesUserIDExist)
            {
                validationResults.ValidationResults.Add(
                    new DTOValidationResult(
                        DTOValidationResult.Categories.ModelInstanceBusinessRule,
                        DTOValidationResult.Severities.Error,
                        ApplicationResourceManager.ResourceString.USER_DOES_NOT_EXIST,
                        CreateNoteDTOCreatedByPropertyName));
            }

            if (!existenceCheckResults.DoesIssueNumberExist)
            {
                validationResults.ValidationResults.Add(
                    new DTOValidationResult(
                        DTOValidationResult.Categories.ModelInstanceBusinessRule,
                        DTOValidationResult.Severities.Error,
                        ApplicationResourceManager.ResourceString.ISSUE_DOES_NOT_EXIST,
                        createNoteDTO.IssueNumber.ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// Validation for a note created together with its issue: no issue number is checked, since
        /// the issue does not exist yet, and only the creating user is looked up.
        /// </summary>
        private async Task ValidateForCreateNoteWithIssue(CreateNoteWithIssueDTO createNoteDTO, DTOValidationResults validationResults)
        {
            ValidateProperty(
                createNoteDTO,
                dto => dto.CreatedDate.HasValue,
                validationResults,
                ApplicationResourceManager.ResourceString.IsRequired,
                CreateNoteDTOCreatedDatePropertyName);

            ValidateProperty(
                createNoteDTO,
                dto => !string.IsNullOrEmpty(dto.NoteText),
                validationResults,
                ApplicationResourceManager.ResourceString.IsRequired,
                CreateNoteDTONoteTextPropertyName);

            if (createNoteDTO.NoteText != null &&
                createNoteDTO.NoteText.Length > CommonSettings.Default.MaximumCharacterCountForNoteText)
                validationResults.ValidationResults.Add(
                    new DTOValidationResult(
                        DTOValidationResult.Categories.All,
                        DTOValidationResult.Severities.Warning,
                        ApplicationResourceManager.ResourceString.NOTE_REACHED_MAXIMUM_CAPACITY));

            ValidateProperty(
                createNoteDTO,
                dto => !string.IsNullOrWhiteSpace(dto.CreatedBy),
                validationResults,
                ApplicationResourceManager.ResourceString.IsRequired,
                CreateNoteDTOCreatedByPropertyName);

            // Only UserID is set; the issue-related result of this lookup is not examined.
            EntityExistenceCheckParametersModel existenceCheckParameters = new EntityExistenceCheckParametersModel
            {
                UserID = createNoteDTO.CreatedBy
            };

            EntityExistenceCheckResults existenceCheckResults = await ValidateExistence(existenceCheckParameters);

            if (!existenceCheckResults.DoesUserIDExist)
            {
                validationResults.ValidationResults.Add(
                    new DTOValidationResult(
                        DTOValidationResult.Categories.ModelInstanceBusinessRule,
                        DTOValidationResult.Severities.Error,
                        ApplicationResourceManager.ResourceString.USER_DOES_NOT_EXIST,
                        CreateNoteDTOCreatedByPropertyName));
            }
        }

        #endregion
        
        #region Public Overriden Methods

        /// <summary>
        /// The untyped overloads throw, so callers must pass a value whose static type is
        /// NoteDTOBase or a subtype; a note DTO held in an object or DTOBase variable binds to one
        /// of these and fails.
        /// </summary>
        public override Task<DTOValidationResults> ValidateDataModelAsync(
            object model,
            Globals.ValidationContext validationContext)
        {
            throw new NotSupportedException();
        }

        public override Task<DTOValidationResults> ValidateDataModelAsync(
            DTOBase dtoBase,
            Globals.ValidationContext validationContext)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The `as` casts give null when the runtime type does not match the context, so the caller
        /// must pair Read and ReadForIssueNumber with ReadNoteDTO, Create with CreateNoteDTO and
        /// NoteCreateNewNoteWithIssue with CreateNoteWithIssueDTO.
        /// </summary>
        public async Task<DTOValidationResults> ValidateDataModelAsync(
            NoteDTOBase noteDTO,
            Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();

            if (validationContext == Globals.ValidationContext.Read)
            {
                ValidateForReadForNoteID(noteDTO as ReadNoteDTO, validationResults);
            }
            else if (validationContext == Globals.ValidationContext.ReadForIssueNumber)
            {
                // This branch is not awaited because the read-by-issue validator is synchronous
                // and resolves its cached existence check inline.
                ValidateForReadForIssueNumber(noteDTO as ReadNoteDTO, validationResults);
            }
            else if (validationContext == Globals.ValidationContext.NoteCreateNewNoteWithIssue)
            {
                await this.ValidateForCreateNoteWithIssue(
                    noteDTO as CreateNoteWithIssueDTO,
                    validationResults);
            }
            else if (validationContext == Globals.ValidationContext.Create)
            {
                await this.ValidateForCreate(noteDTO as CreateNoteDTO, validationResults);
            }

            // A context that matches none of the four branches falls through and returns the
            // results object with nothing added by this method.
            return validationResults;
        }
        
        /// <summary>
        /// Re-reads a note by its id, using the same procedure as FetchAsync. NoteID is read from
        /// the dynamic model at run time, so a model without that member fails at binding rather
        /// than at compile time.
        /// </summary>
        public override async Task<dynamic> RebuildAsync(dynamic dataModel, object rebuildParameters = null)
        {
            // The key is the reflected name of UpdateNoteDTO.NoteID, while FetchAsync uses
            // ReadNoteDTO.NoteID; both are names of a NoteID member.
            Dictionary<string, object> p = new Dictionary<string, object>
            {
                { UpdateNoteDTONoteIDPropertyName, dataModel.NoteID }
            };

            UnitOfWorkOptions unitOfWorkOptions =
                UnitOfWorkOptions.Create(
                    UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.NotSupported,
                    IsolationLevel.Unspecified);

            var r =
                await this.DataModelBuilderDependencyContainer.Repository.ExecuteStoredProcedureAsync<ReadNoteDTO>(
                    storedProcedureName: CommonSettings.Default.GetNoteForNoteIDStoredProcedureName,
                    storedProcedureParameterValues:    p,
                    unitOfWorkOptions: unitOfWorkOptions,
                    isXMLResultSet: false);

            // SingleOrDefault yields null when no row comes back and throws if the procedure
            // returns more than one.
            return r.Results.SingleOrDefault();
        }

        public override Task<IEnumerable<dynamic>> QueryAsync(object queryParameters = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lists every note for an issue; the result sequence is returned as the repository gave
        /// it, and no validation of the issue number happens here.
        /// </summary>
        public async Task<IEnumerable<ReadNoteDTO>> QueryAsync(int issueNumber)
        {
            var p = new Dictionary<string, object> { { ReadNoteDTOIssueNumberPropertyName, issueNumber } };

            UnitOfWorkOptions unitOfWorkOptions =
                UnitOfWorkOptions.Create(
                    UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.NotSupported,
                    IsolationLevel.Unspecified);

            var r =
                await this.DataModelBuilderDependencyContainer.Repository.ExecuteStoredProcedureAsync<ReadNoteDTO>(
                    storedProcedureName:     CommonSettings.Default.GetNotesForIssueNumberStoredProcedureName,
                    storedProcedureParameterValues:        p,
                    unitOfWorkOptions: unitOfWorkOptions,
                    isXMLResultSet:   false);

            return r.Results;
        }

        /// <summary>
        /// Single-note read by id; returns null when no row matches, the same way RebuildAsync
        /// does.
        /// </summary>
        public async Task<ReadNoteDTO> FetchAsync(int noteID)
        {
            var p = new Dictionary<string, object> { { ReadNoteDTONoteIDPropertyName, noteID } };

            UnitOfWorkOptions unitOfWorkOptions =
                UnitOfWorkOptions.Create(
                    UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.NotSupported,
                    IsolationLevel.Unspecified);

            var r =
                await this.DataModelBuilderDependencyContainer.Repository.ExecuteStoredProcedureAsync<ReadNoteDTO>(
                    storedProcedureName:     CommonSettings.Default.GetNoteForNoteIDStoredProcedureName,
                    storedProcedureParameterValues:        p,
                    unitOfWorkOptions: unitOfWorkOptions,
                    isXMLResultSet:   false);

            return r.Results.SingleOrDefault();
        }

        #endregion
        
        #region Internal Static Properties and Fields

        /// <summary>
        /// Parameter and property names are taken from member expressions once, when the type is
        /// initialized, so renaming a DTO property changes the stored procedure parameter keys and
        /// the reported property names with it.
        /// </summary>
        internal static readonly string ReadNoteDTOIssueNumberPropertyName =
            StaticReflection.GetMemberName<ReadNoteDTO>(dto => dto.IssueNumber);
        internal static readonly string ReadNoteDTONoteIDPropertyName =
            StaticReflection.GetMemberName<ReadNoteDTO>(dto => dto.NoteID);
        internal static readonly string CreateNoteDTOCreatedByPropertyName =
            StaticReflection.GetMemberName<CreateNoteDTO>(x => x.CreatedBy);
        internal static readonly string CreateNoteDTOCreatedDatePropertyName =
            StaticReflection.GetMemberName<CreateNoteDTO>(x => x.CreatedDate);
        internal static readonly string CreateNoteDTOIssueNumberPropertyName =
            StaticReflection.GetMemberName<CreateNoteDTO>(x => x.IssueNumber);
        internal static readonly string CreateNoteDTOIsPrivatePropertyName =
            StaticReflection.GetMemberName<CreateNoteDTO>(x => x.IsPrivate);
        internal static readonly string CreateNoteDTOIsRichTextPropertyName =
            StaticReflection.GetMemberName<CreateNoteDTO>(x => x.IsRichText);
        internal static readonly string CreateNoteDTONoteTextPropertyName =
            StaticReflection.GetMemberName<CreateNoteDTO>(x => x.NoteText);
        internal static readonly string CreateNoteDTOShouldSuppressEmailForCreateOperationPropertyName =
            StaticReflection.GetMemberName<CreateNoteDTO>(x => x.ShouldSuppressEmailForCreateOperation);
        internal static readonly string UpdateNoteDTONoteIDPropertyName =
            StaticReflection.GetMemberName<UpdateNoteDTO>(x => x.NoteID);
        #endregion
    }

    #endregion
}
