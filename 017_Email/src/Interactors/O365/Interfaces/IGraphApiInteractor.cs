/*
 * Graph mail operations, most keyed by an API user id. They list unread message ids, fetch a
 * message, its attachments or attachment data, handle processed messages, send mail, and look up a
 * user id by address.
 */
using Microsoft.Graph;
using Microsoft.Graph.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Common.Interactors.O365.Interfaces
{
    /// <summary>
    /// Interface for interacting with the Microsoft graph api
    /// </summary>
    public interface IGraphApiInteractor
    {
        Task<IEnumerable<string>> GetUnreadEmailIds(string apiUserId);
        Task<Message> GetInboxMessageById(string apiUserId, string messageId);
        Task HandleProcessedEmail(string apiUserId, string messageId, bool shouldDeleteAfterProcessing = false);
        Task<IList<Attachment>> GetAttachmentsForMessage(string apiUserId, string messageId);
        Task<Stream> GetAttachmentData(string apiUserId, string messageId, string attachmentId);
        /// <summary>
        /// Only this call takes a cancellation token.
        /// </summary>
        Task SendMessage(string sendingApiUserId, Message message, CancellationToken cancellationToken);
        Task<string> GetUserIdByMailAddress(string mailAddress);
    }
}
