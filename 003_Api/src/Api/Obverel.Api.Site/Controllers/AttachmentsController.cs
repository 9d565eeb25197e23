/*
 * Serves the attachment endpoints: fetch one attachment by ID, fetch every attachment for an issue
 * number, fetch them packed as one zip archive, and create a new one. Each action runs its work
 * inside ExecuteStepWithTracingAsync, passing the class's TraceSource and a step name, and hands
 * the call to the injected attachment operations. Any exception is caught and rethrown as whatever
 * GenerateHttpResponseException builds from a resource string. The read actions write the
 * includeAttachmentContent flag into each DTO's ExtensionData, so the response states which choice
 * produced it. The compressed action moves file bytes out of the DTOs into archive entries and
 * links each DTO to its entry by a random name.
 */
using Obverel.API.Infrastructure;
using Obverel.API.Security;
using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Utilities = Obverel.Domain.Common.Utilities.Utilities;
using ExtensionMethods = Obverel.Domain.Common.ExtensionMethods.ExtensionMethods;
using Obverel.API.Data.Models.Models.AttachmentModels;

namespace Obverel.API.Controllers
{
    [APIAuthorization]
    public class AttachmentsController : BaseBusinessOperationsController<Obverel.API.Data.Models.Models.AttachmentModels.Attachment, ReadAttachmentDTO>
    {
        /// <summary>
        /// Named after the class's full type name; every action passes this same source to
        /// ExecuteStepWithTracingAsync.
        /// </summary>
        private readonly TraceSource _traceSource = new TraceSource(typeof(AttachmentsController).FullName);

        /// <summary>
        /// Holds the same instance that was handed to the base constructor, kept under the
        /// attachment-specific interface so the attachment-only fetch and create methods can be
        /// called.
        /// </summary>
        private readonly IAttachmentBusinessLayerOperationsAsync _attachmentOperations;

        public AttachmentsController(ILogger<AttachmentsController> logger, IAttachmentBusinessLayerOperationsAsync attachmentOperations) : base(logger, attachmentOperations)
        {
            _attachmentOperations = attachmentOperations;
        }

        /// <summary>
        /// The content flag is an optional trailing route segment; when it is left off, the
        /// parameter default of true applies and file bytes are requested.
        /// </summary>
        [HttpGet, Route("v1/attachments/{attachmentID}/{includeAttachmentContent?}")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryAttachmentsGetAttachmentForAttachmentIDAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesAttachmentsGetAttachmentForAttachmentIDAsync), ParameterDescription("attachmentID", ApplicationResourceManager.ResourceString.ParameterDescriptionAttachmentsGetAttachmentForAttachmentIDAsync), ParameterDescription("includeAttachmentContent", ApplicationResourceManager.ResourceString.ParameterDescriptionAttachmentsGetAttachmentForAttachmentIDAsync2)]
        public async Task<ReadAttachmentDTO> GetAttachmentForAttachmentIDAsync(int attachmentID, bool includeAttachmentContent = true)
        {
            try
            {
                return await this.ExecuteStepWithTracingAsync(_traceSource, async () =>
                {
                    // The result is used on the next line without a null check, so a null from the
                    // operations layer throws there and reaches the catch below as a fatal API
                    // error.
                    var returnValue = await _attachmentOperations.FetchAttachmentForAttachmentIDAsync(attachmentID, includeAttachmentContent);
                    returnValue.ExtensionData.Add(new ObveRel.Common.CustomKeyValuePairDataElement(nameof(includeAttachmentContent), includeAttachmentContent));
                    return returnValue;
                }, nameof(GetAttachmentForAttachmentIDAsync));
            }
            catch (Exception caughtException)
            {
                // Every failure in this action, including a missing attachment, is reported with
                // the generic fatal resource string, EntityName.None and a null third argument.
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.None, null, caughtException);
            }
        }

        [HttpGet, Route("v1/attachments/issueNumber/{issueNumber}/{includeAttachmentContent?}")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryAttachmentsGetAttachmentsForIssueNumberAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesAttachmentsGetAttachmentsForIssueNumberAsync), ParameterDescription("issueNumber", ApplicationResourceManager.ResourceString.ParameterDescriptionAttachmentsGetAttachmentsForIssueNumberAsync), ParameterDescription("includeAttachmentContent", ApplicationResourceManager.ResourceString.ParameterDescriptionAttachmentsGetAttachmentsForIssueNumberAsync2)]
        public async Task<ObveRel.Common.QueryResultsContainer<ReadAttachmentDTO>> GetAttachmentsForIssueNumberAsync(int issueNumber, bool includeAttachmentContent = true)
        {
            try
            {
                return await this.ExecuteStepWithTracingAsync(_traceSource, async () =>
                {
                    // Passes the flag straight through; with false, the business layer is asked to
                    // leave the file bytes out.
                    var returnValue = await _attachmentOperations.GetAttachmentsForIssueNumberAsync(issueNumber, includeAttachmentContent);
                    // Tags each DTO on the returned page with the same flag that the single-item
                    // endpoint records.
                    ExtensionMethods.ForEachIfNonEmpty(returnValue.Collection, (attachmentDTO, index) =>
                    {
                        attachmentDTO.ExtensionData.Add(new ObveRel.Common.CustomKeyValuePairDataElement(nameof(includeAttachmentContent), includeAttachmentContent));
                    });
                    // The as cast gives null rather than throwing if the returned object is not
                    // this container type.
                    return returnValue as ObveRel.Common.QueryResultsContainer<ReadAttachmentDTO>;
                }, nameof(GetAttachmentsForIssueNumberAsync));
            }
            catch (Exception caughtException)
            {
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.None, null, caughtException);
            }
        }

        [HttpGet, Route("v1/attachments/compressed/issueNumber/{issueNumber}")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryAttachmentsGetAttachmentsForIssueNumberAsync2), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesAttachmentsGetAttachmentsForIssueNumberAsync2), ParameterDescription("issueNumber", ApplicationResourceManager.ResourceString.ParameterDescriptionAttachmentsGetAttachmentsForIssueNumberAsync3)]
        public async Task<ReadAttachmentsForIssueNumberCompressedDTO> GetAttachmentsInCompressedArchiveForIssueNumberAsync(int issueNumber)
        {
            try
            {
                return await this.ExecuteStepWithTracingAsync(_traceSource, async () =>
                {
                    // Stays null when the query returns no collection, so the response then
                    // carries no archive bytes.
                    byte[] compressedAttachmentsContent = null;
                    // Content is always requested here because the bytes are needed to build the
                    // archive.
                    var returnValue = await _attachmentOperations.GetAttachmentsForIssueNumberAsync(issueNumber, true);

                    if (returnValue.Collection != null)
                    {
                        // A list of pairs rather than a dictionary, with its capacity set from the
                        // page count; entry names are not checked for uniqueness.
                        var attachmentsDictionaryForCompression = new List<KeyValuePair<string, byte[]>>(returnValue.CountForPage);

                        foreach (ReadAttachmentDTO attachmentDTO in returnValue.Collection)
                        {
                            // The random name is the only link between a DTO and its archive
                            // entry; it is not derived from the attachment's own file name.
                            string compressedAttachmentEntryName = Path.GetRandomFileName();
                            attachmentsDictionaryForCompression.Add(new KeyValuePair<string, byte[]>(compressedAttachmentEntryName, attachmentDTO.FileContent));
                            // Cleared after the bytes are queued, so each file is sent once,
                            // inside the archive, and not again in the serialized DTO.
                            attachmentDTO.FileContent = null;
                            // Clients match each DTO to its archive entry through this key, which
                            // holds the random entry name.
                            attachmentDTO.ExtensionData.Add(new ObveRel.Common.CustomKeyValuePairDataElement("CompressedEntryName", compressedAttachmentEntryName));
                        }

                        // Optimal favours a smaller archive over compression speed; all of the
                        // page's files are held in memory while the archive is built.
                        compressedAttachmentsContent = await Utilities.CompressKeyValuePairEnumerableToZipArchiveByteArrayAsync(attachmentsDictionaryForCompression, CompressionLevel.Optimal);
                    }

                    // The query results are returned even when there is no collection, in which
                    // case the archive field is null.
                    return new ReadAttachmentsForIssueNumberCompressedDTO
                    {
                        QueryResults = returnValue as ObveRel.Common.QueryResultsContainer<ReadAttachmentDTO>,
                        CompressedAttachmentsContent = compressedAttachmentsContent,
                    };
                }, "GetAttachmentsInCompressedFileForIssueNumberAsync");
            }
            catch (Exception caughtException)
            {
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.None, null, caughtException);
            }
        }

        /// <summary>
        /// ValidateModelFilter runs before the action, and ResponseType(int) documents that the
        /// response body is the new attachment's ID.
        /// </summary>
        [HttpPost, Route("v1/attachments/")]
        [RequestLoggingFilter, ValidateModelFilter, ResponseType(typeof(int)), MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryAttachmentsCreateAttachmentAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesAttachmentsCreateAttachmentAsync), ParameterDescription("createAttachmentDTO", ApplicationResourceManager.ResourceString.ParameterDescriptionEntityCreateForModelAsync)]
        public async Task<HttpResponseMessage> CreateAttachmentAsync(CreateAttachmentDTO createAttachmentDTO)
        {
            try
            {
                // A missing or unreadable request body binds to null; the exception thrown here is
                // caught below and converted like any other create failure.
                if (createAttachmentDTO == null)
                {
                    throw new ModelValidationException(ApplicationResourceManager.GetFormattedResourceString(ApplicationResourceManager.ResourceString.EntityDTONullInstance, ApplicationResourceManager.ApplicationResourceDeployment.Api, typeof(CreateAttachmentDTO).Name));
                }

                // The lambda returns the operations task directly and lets
                // ExecuteStepWithTracingAsync await it.
                var createdAttachmentID = await this.ExecuteStepWithTracingAsync(_traceSource, () =>
                {
                    return _attachmentOperations.CreateAttachmentAsync(createAttachmentDTO);
                }, nameof(CreateAttachmentAsync));

                // Answers 201 Created with only the new ID in the body.
                return Request.CreateResponse(HttpStatusCode.Created, createdAttachmentID.Value);
            }
            catch (Exception caughtException)
            {
                // Create failures use the create-failed resource string instead of the fatal one
                // used by the read actions.
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiEntityCreateFailed, Globals.EntityName.None, null, caughtException);
            }
        }
    }
}
