/*
 * Declares async attachment operations on top of the generic data model operations: fetch by ID,
 * list by issue number, and create. Both read calls take a flag that controls whether attachment
 * content is included.
 */
using System;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.AttachmentModels;
using Obverel.DataModels.DTOs;
using ObveRel.Common.Interfaces;

namespace Obverel.BusinessLogic
{
    public interface IAttachmentBusinessLayerOperationsAsync : IDataModelOperationsAsync<Attachment, ReadAttachmentDTO>, IDisposable
    {
        Task<ReadAttachmentDTO> FetchAttachmentForAttachmentIDAsync(int attachmentID, bool canIncludeAttachmentContent);

        Task<IQueryResultsContainer<ReadAttachmentDTO>> GetAttachmentsForIssueNumberAsync(int issueNumber, bool canIncludeAttachmentContent);

        Task<int?> CreateAttachmentAsync(CreateAttachmentDTO attachmentDTO);
    }
}
