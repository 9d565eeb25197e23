/*
 * AttachmentOperations reads and creates attachments by handing each operation's steps, as
 * delegates, to the base class's QueryDataModelWithTracingAsync. Each call builds a
 * QueryDataModelParameters holding an optional validator, a query, a predicate that marks a query
 * result as a failure, and the resource strings and categories used to build the
 * ModelValidationException thrown when either check fails. A fetch by ID goes through the builder
 * held as AttachmentDataModelBuilder. A listing by issue number queries the repository and maps
 * the rows through the container's data model builder. Creation hands the DTO to that builder and
 * returns the new entity's ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.AttachmentModels;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Resources.Globalization;

namespace Obverel.BusinessLogic
{
    public class AttachmentOperations : BusinessLayerOperations<Attachment, ReadAttachmentDTO>, IAttachmentBusinessLayerOperationsAsync
    {
        /// <summary>
        /// One trace source per type, named after the full type name and shared by every instance.
        /// It is passed in each parameter bundle, so the step tracing and the error events all go
        /// to this source.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(AttachmentOperations).FullName);

        /// <summary>
        /// Holds null when the container's builder is not an AttachmentDataModelBuilder, because
        /// the constructor uses an "as" cast. Only FetchAttachmentForAttachmentIDAsync uses it.
        /// </summary>
        private readonly AttachmentDataModelBuilder _attachmentDataModelBuilder;

        /// <summary>
        /// Set by the Dispose override. It is separate from the base class's private flag of the
        /// same name, which is the one that guards disposal.
        /// </summary>
        [UsedImplicitly]
        private bool _isDisposed;

        public AttachmentOperations(IBusinessOperationsDependencyContainer<Attachment, ReadAttachmentDTO> container) : base(container)
        {
            _attachmentDataModelBuilder = container.DataModelBuilder as AttachmentDataModelBuilder;
        }

        /// <summary>
        /// Validates the ID first, then finds the attachment. If the ID is rejected it throws an
        /// out-of-range error, and if nothing is found it throws a not-found error; both messages
        /// name the ID. Because a null result is treated as a failure and raises an exception, a
        /// completed call never returns null.
        /// </summary>
        public async Task<ReadAttachmentDTO> FetchAttachmentForAttachmentIDAsync(int attachmentID, bool canIncludeAttachmentContent = true)
        {
            return
                await QueryDataModelWithTracingAsync(new QueryDataModelParameters<ReadAttachmentDTO>(
                    traceSource: _traceSource,
                    validatorFuncAsync:
                        delegate
                        {
                            // A throwaway DTO carrying only the ID is validated in the Read
                            // context. This lets the builder's rules reject the ID before any data
                            // access.
                            return Container.DataModelBuilder.ValidateDataModelAsync(new ReadAttachmentDTO { AttachmentID = attachmentID }, Globals.ValidationContext.Read);
                        },
                    failedValidationResourceString: ApplicationResourceManager.ResourceString.OPERATION_PARAMETER_NOT_WITHIN_EXPECTED_RANGE_ERROR_TEXT,
                    failedValidationCategory: Domain.Common.Validation.DTOValidationResult.Categories.ApplicationProcessing,
                    failedValidationErrorMessageParametersGeneratorFunc:
                        delegate
                        {
                            // Formatting with the invariant culture keeps the ID in the error text
                            // independent of the server's culture.
                            return attachmentID.ToString(CultureInfo.InvariantCulture);
                        },
                    queryFuncAsync:
                        delegate
                        {
                            // canIncludeAttachmentContent is passed through, so the builder
                            // decides whether to load the attachment content.
                            return _attachmentDataModelBuilder.FindAsync(attachmentID, canIncludeAttachmentContent);
                        },
                    queryResultFailureFunc:
                        delegate (ReadAttachmentDTO queryResult)
                        {
                            // A null result raises ITEM_FOR_ID_NOT_FOUND instead of being returned
                            // to the caller.
                            return queryResult == null;
                        },
                    failedQueryResourceString: ApplicationResourceManager.ResourceString.ITEM_FOR_ID_NOT_FOUND_ERROR_TEXT,
                    failedQueryCategory: Domain.Common.Validation.DTOValidationResult.Categories.ApplicationProcessing,
                    failedQueryErrorMessageParametersGeneratorFunc:
                        delegate
                        {
                            return attachmentID.ToString(CultureInfo.InvariantCulture);
                        },
                    queryDescription: "Attachment for Attachment ID")
                );
        }

        /// <summary>
        /// No validator is supplied, so the base skips validation and the failed-validation
        /// arguments are never used. Rows are queried by IssueNbr, newest CreatedDate first, and
        /// mapped by the data model builder, concurrently if the common setting allows it. For
        /// issue 42 the container records the filter "IssueNumber == 42" and the sort "CreatedDate
        /// DESC".
        /// </summary>
        public async Task<ObveRel.Common.Interfaces.IQueryResultsContainer<ReadAttachmentDTO>> GetAttachmentsForIssueNumberAsync(int issueNumber, bool canIncludeAttachmentContent = true)
        {
            return
                ObveRel.Common.QueryResultsContainer<ReadAttachmentDTO>.CreateForFullResultsQuery(
                    await QueryDataModelWithTracingAsync(new QueryDataModelParameters<IEnumerable<ReadAttachmentDTO>>(
                        traceSource: _traceSource, // Supply the trace source that should be used for internal tracing messages
                        validatorFuncAsync: null,
                        failedValidationResourceString: ApplicationResourceManager.ResourceString.CANNOT_CREATE_INSTANCE_OF_ENTITY_TYPE_ERROR_TEXT,
                        failedValidationCategory: Domain.Common.Validation.DTOValidationResult.Categories.DataModelValidation,
                        failedValidationErrorMessageParametersGeneratorFunc:
                            delegate
                            {
                                return Globals.EntityName.Attachment.ToString();
                            },
                        queryResultFailureFunc:
                            delegate (IEnumerable<ReadAttachmentDTO> queryResult)
                            {
                                // An issue with no attachments counts as a failure. The query
                                // returns null for an empty row set, and this check turns that
                                // null into an ITEMS_FOR_ISSUE_NUMBER_NOT_FOUND exception, so the
                                // caller never gets an empty container.
                                return queryResult == null || !queryResult.Any();
                            },
                        queryDescription: "Attachments for Issue Number",
                        queryFuncAsync:
                            async delegate
                            {
                                // Query the entities from the repository
                                var queriedEntities = await Container.Repository.SelectListAsync(
                                    query: attachment => attachment.IssueNbr == issueNumber,
                                    orderBy: attachment => attachment.OrderByDescending(row => row.CreatedDate)
                                );

                                // Only return a result if we have results to process
                                return
                                    queriedEntities.IsNullOrEmpty() ?
                                        null :
                                        await Container.DataModelBuilder.CreateDataModelsFromEntityModelsAsync(queriedEntities, true, new { CanIncludeAttachmentContent = canIncludeAttachmentContent },
                                            canRebuildConcurrently: Domain.Common.Properties.CommonSettings.Default.CanRetrieveAttachmentsConcurrently);
                            },
                        failedQueryResourceString: ApplicationResourceManager.ResourceString.ITEMS_FOR_ISSUE_NUMBER_NOT_FOUND_ERROR_TEXT,
                        failedQueryCategory: Domain.Common.Validation.DTOValidationResult.Categories.ApplicationProcessing, // Supply an optional category for the DTO Processing Exception
                        failedQueryErrorMessageParametersGeneratorFunc:
                            delegate
                            {
                                return issueNumber.ToString(CultureInfo.InvariantCulture);
                            }
                        )),
                    $"IssueNumber == {issueNumber.ToString(CultureInfo.InvariantCulture)}",
                    "CreatedDate DESC"
                );
        }

        /// <summary>
        /// Validates the DTO in the Create context, then asks the builder to create the entity. A
        /// rejected DTO or a null entity raises an exception whose message names the Attachment
        /// entity. Otherwise the method returns the ID of the entity the builder produced.
        /// </summary>
        public async Task<int?> CreateAttachmentAsync(CreateAttachmentDTO attachmentDTO)
        {
            var createdAttachment =
                await QueryDataModelWithTracingAsync(new QueryDataModelParameters<Attachment>(
                    traceSource: _traceSource,
                    validatorFuncAsync:
                        delegate
                        {
                            return Container.DataModelBuilder.ValidateDataModelAsync(attachmentDTO, Globals.ValidationContext.Create);
                        },
                    failedValidationResourceString: ApplicationResourceManager.ResourceString.CANNOT_CREATE_INSTANCE_OF_ENTITY_TYPE_ERROR_TEXT,
                    failedValidationCategory: Domain.Common.Validation.DTOValidationResult.Categories.DataModelValidation,
                    failedValidationErrorMessageParametersGeneratorFunc:
                        delegate
                        {
                            return Globals.EntityName.Attachment.ToString();
                        },
                    queryFuncAsync:
                        delegate
                        {
                            return Container.DataModelBuilder.CreateEntityModelFromDataModelAsync(attachmentDTO);
                        },
                    queryResultFailureFunc:
                        delegate (Attachment queryResult)
                        {
                            return queryResult == null;
                        },
                    failedQueryResourceString: ApplicationResourceManager.ResourceString.ENTITY_CREATION_FAILED_ERROR_TEXT,
                    failedQueryCategory: Domain.Common.Validation.DTOValidationResult.Categories.DataModelValidation,
                    failedQueryErrorMessageParametersGeneratorFunc:
                        delegate
                        {
                            return Globals.EntityName.Attachment.ToString();
                        },
                    queryDescription: "Attachment Creation")
                );

            return createdAttachment?.AttachmentID;
        }

        /// <summary>
        /// Records disposal locally, then lets the base class dispose the shared container once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _isDisposed = true;

            base.Dispose(disposing);
        }
    }
}
