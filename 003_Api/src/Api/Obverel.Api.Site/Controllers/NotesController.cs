namespace Obverel.API.Controllers
{
    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Web.Http;
    using System.Web.Http.Description;
    using ObveRel.Common;
    using Obverel.API.Infrastructure;
    using Obverel.API.Security;
    using Obverel.BusinessLogic;
    using Obverel.DataModels.DTOs;
    using Obverel.Domain.Common.Globals;
    using Obverel.Domain.Common.Validation;
    using Data.Models.Models.NoteModels;
    using Obverel.Resources.Globalization;
    using Microsoft.Extensions.Logging;
    using static Domain.Common.Globals.Globals;
    using static Resources.Globalization.ApplicationResourceManager;

    /// <summary>
    /// Notes API Controller
    /// </summary>
    [APIAuthorization]
    public class NotesController : BaseBusinessOperationsController<Obverel.API.Data.Models.Models.NoteModels.Note, Obverel.DataModels.DTOs.ReadNoteDTO>
    {
        private readonly INoteBusinessLayerOperationsAsync _noteOperations;

        private readonly TraceSource _traceSource = new TraceSource(typeof(NotesController).FullName);

        /// <summary>
        /// Notes API Controller constructor
        /// </summary>
        public NotesController(ILogger<NotesController> logger, INoteBusinessLayerOperationsAsync noteOperations) : base(logger, noteOperations)
        {
            _noteOperations = noteOperations;
        }
        /// <summary>
        /// <para>Method: GetNoteForNoteID</para>
        /// <para>Description: return the note instance corresponding to the input NoteID.</para>
        /// </summary>
        /// <param name="noteID">The ID of an entity to fetch.</param>
        [HttpGet]
        [Route("v1/notes/{noteID}")]
        [RequestLoggingFilter]
        [MethodSummary(ResourceString.ReadNoteMethodSummary)]
        [MethodImplementationNotes(ResourceTextFile.ReadNoteImplementationNotesText)]
        [ParameterDescription("noteID", ResourceString.ReadNoteNoteIDParameterDescription)]
        public async Task<ReadNoteDTO> GetNoteForNoteIDAsync(int noteID)
        {
            try
            {
                return await ExecuteStepWithTracingAsync(_traceSource, () => _noteOperations.FetchNoteForNoteIDAsync(noteID), "GetNoteforNoteIDAsync");
            }
            catch (Exception exception)
            {
                throw GenerateHttpResponseException(ResourceString.RequestGenericErrorMessage, EntityName.Note, triggeringException: exception);
            }
        }

        /// <summary>
        /// <para>Method: GetNotesForIssueNumberAsync</para>
        /// <para>Description: return the notes belonging to the input issue number.</para>
        /// </summary>
        /// <param name="issueNumber">The number of the issue whose notes to fetch.</param>
        [HttpGet]
        [Route("v1/notes/issue/{issueNumber}")]
        [RequestLoggingFilter]
        [MethodSummary(ResourceString.ReadNotesForIssueMethodSummary)]
        [MethodImplementationNotes(ResourceTextFile.ReadNotesForIssueMethodImplementationNotesText)]
        [ParameterDescription("issueNumber", ResourceString.ReadNotesForIssueNumberIssueNumberParameterDescription)]
        public async Task<QueryResultsContainer<ReadNoteDTO>> GetNotesForIssueNumberAsync(int issueNumber)
        {
            try
            {
                return await ExecuteStepWithTracingAsync(_traceSource, () => _noteOperations.GetNotesForIssueNumberAsync(issueNumber));
            }
            catch (Exception exception)
            {
                throw GenerateHttpResponseException(ResourceString.RequestGenericErrorMessage, EntityName.Note, triggeringException: exception);
            }
        }

        /// <summary>
        /// <para>Method: CreateNoteAsync</para>
        /// <para>Description: If the incoming model validates, it is persisted and results in the generation of a new system unique ID specific to notes. The response contains the ID.</para>
        /// </summary>
        /// <param name="createNoteDTO">The note DTO that contains the new note definition.</param>
        [HttpPost]
        [Route("v1/notes/")]
        [RequestLoggingFilter]
        [ValidateModelFilter]
        [ResponseType(typeof(int))]
        [MethodSummary(ResourceString.CreateNoteSummaryText)]
        [MethodImplementationNotes(ResourceTextFile.CreateNoteImplementationNotesText)]
        [ParameterDescription("createNoteDTO", ResourceString.CreateNoteParameterDescription)]
        public async Task<HttpResponseMessage> CreateNoteAsync(CreateNoteDTO createNoteDTO)
        {
            try
            {
                if (createNoteDTO == null)
                {
                    throw new ModelValidationException(GetFormattedResourceString(ResourceString.NullModelReceivedOnRequest, ApplicationResourceDeployment.API, typeof(CreateNoteDTO).Name));
                }

                var recordIdentifier = await ExecuteStepWithTracingAsync(_traceSource, 
                    () => _noteOperations.CreateNoteAsync(createNoteDTO, false));
                
                return Request.CreateResponse(HttpStatusCode.Created, recordIdentifier.Value);
            }
            catch (Exception exception)
            {
                throw GenerateHttpResponseException(ResourceString.CreateRequestGenericErrorMessage, EntityName.Note, triggeringException: exception);
            }
        }
    }
}
