/*
 * Reads unread mail for one mailbox through IGraphApiInteractor and hands each message out as an
 * Email. The Graph user id is resolved lazily by GetApiUser and reused by every call. The first
 * call to AreEmailsAvailable or GetNextEmail fetches the unread ids once and queues them. Each
 * GetNextEmail then dequeues one id, downloads the message and its attachments, fetches embedded
 * item data, and converts the result through IO365MessageResolver. Connect and Disconnect have no
 * effect, and MarkEmailAsProcessed passes the id to HandleProcessedEmail together with the delete
 * setting.
 */
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Common.Exceptions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Common.Interactors.O365.Interfaces;
using Obverel.Services.Email.Common.Models;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.O365.Interfaces;
using Obverel.Domain.Common.Threading;
using Obverel.Domain.Models.Email.Outgoing;
using Microsoft.Extensions.Logging;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.O365
{
    public class O365Retriever : IEmailRetriever
    {
        private readonly ILogger<O365Retriever> _logger;
        private readonly IGraphApiInteractor _graphApi;
        private readonly IO365MessageResolver _messageResolver;
        private readonly MailServerRetrievalSettings _serverRetrievalSettings;
        /// <summary>
        /// Stays null until the first fetch and then holds a snapshot, so mail arriving later is
        /// not seen by this instance.
        /// </summary>
        private Queue<string> _uniqueIds;
        /// <summary>
        /// Built with GetApiUser as its factory and awaited wherever a Graph call needs the user
        /// id.
        /// </summary>
        private readonly AsyncLazy<string> _apiUserId;

        public O365Retriever(
            ILogger<O365Retriever> logger, 
            IGraphApiInteractor graphApi,
            IO365MessageResolver messageResolver,
            MailServerRetrievalSettings serverRetrievalSettings)
        {
            _logger = logger;
            _graphApi = graphApi;
            _messageResolver = messageResolver;
            _serverRetrievalSettings = serverRetrievalSettings;
            _apiUserId = new AsyncLazy<string>(GetApiUser);
        }

        /// <summary>
        /// With PrincipalOrObjectId, UserId is already the Graph id; in every other case UserId is
        /// treated as a mail address and looked up through Graph.
        /// </summary>
        private Task<string> GetApiUser()
        {
            if (_serverRetrievalSettings.MailSenderIdentifierType == MailSenderIdentifierType.PrincipalOrObjectId)
            {
                return Task.FromResult(_serverRetrievalSettings.UserId);
            }
            else
            {
                return _graphApi.GetUserIdByMailAddress(_serverRetrievalSettings.UserId);
            }
        }

        public Task Connect()
        {
            return Task.CompletedTask;//does nothing, data is fetched on demand
        }

        private async Task<Queue<string>> GetUniqueIds()
        {
            if (_uniqueIds == null)
            {
                var uniqueIds = await _graphApi.GetUnreadEmailIds(await _apiUserId);
                _uniqueIds = new Queue<string>(uniqueIds.ToList());
                _logger.Log(LogLevel.Information, "Found {emailCount} emails", _uniqueIds.Count);
            }
            return _uniqueIds;
        }

        /// <summary>
        /// An empty queue throws NoEmailFoundException rather than returning null, so callers are
        /// expected to check AreEmailsAvailable first.
        /// </summary>
        private async Task<string> GetNextId()
        {
            var uniqueIds = await GetUniqueIds();
            return uniqueIds.Count == 0
                ? throw new NoEmailFoundException()
                : uniqueIds.Dequeue();
        }

        public async Task<Email> GetNextEmail()
        {
            _logger.LogEntry();
            var id = await GetNextId();
            var email = await GetEmailById(id);

            _logger.LogOutgoingValues(new { email });
            _logger.LogExit();
            return email;
        }

        /// <summary>
        /// The message and its attachments are both requested before the null check. A missing
        /// message yields null instead of an Email.
        /// </summary>
        private async Task<Email> GetEmailById(string messageId)
        {
            var message = await _graphApi.GetInboxMessageById(await _apiUserId, messageId);
            var attachments = await _graphApi.GetAttachmentsForMessage(await _apiUserId, messageId);
            return message is null ? null : await ConvertToEmail(message, attachments, messageId);
        }

        /// <summary>
        /// Downloads each item attachment's content in a separate Graph call, one per attachment,
        /// and keeps it as bytes with the attachment's name.
        /// </summary>
        private async Task<IEnumerable<EmbeddedAttachment>> GetItemAttachments(IEnumerable<ItemAttachment> attachments, string messageId)
        {
            var resultList = new List<EmbeddedAttachment>();
            foreach (var itemAttachment in attachments)
            {
                var attachmentData = await _graphApi.GetAttachmentData(await _apiUserId, messageId, itemAttachment.Id);
                using var binaryReader = new BinaryReader(attachmentData);
                // Reads exactly Length bytes, which needs a stream that reports its length; the
                // cast limits the size to int range.
                var data = binaryReader.ReadBytes((int)attachmentData.Length);
                resultList.Add(new EmbeddedAttachment
                {
                    Data = data,
                    Name = itemAttachment.Name
                });
            }
            return resultList;
        }

        private async Task<Email> ConvertToEmail(Message message, IList<Attachment> attachments, string messageId)
        {
            // Attachments are split by type. Item attachments are downloaded as embedded data,
            // reference attachments are only logged, and file attachments are passed on as they
            // are.
            var embeddedAttachments = await GetItemAttachments(attachments.OfType<ItemAttachment>(), messageId);
            LogReferenceAttachments(attachments.OfType<ReferenceAttachment>());
            // UserId and ReturnAddress are passed as the mailbox addresses, so both are removed
            // from the CC and To lists.
            var email = _messageResolver.ConvertToEmail(
                message, 
                attachments.OfType<FileAttachment>(),
                embeddedAttachments,
                messageId,
                _serverRetrievalSettings.TreatToAddressAsCc, 
                _serverRetrievalSettings.UserId, 
                _serverRetrievalSettings.ReturnAddress
            );


            _logger.Log(LogLevel.Debug, "Email: {@email}", email);
            return email;
        }

        private void LogReferenceAttachments(IEnumerable<ReferenceAttachment> attachments)
        {
            foreach (var attachment in attachments)
            {
                _logger.Log(LogLevel.Debug, "Ignoring reference attachment: {name}", attachment.Name);
            }
        }

        public async Task MarkEmailAsProcessed(Email email)
        {
            await _graphApi.HandleProcessedEmail(await _apiUserId, email.Id.ToString(), _serverRetrievalSettings.DeleteAfterProcessing);
        }

        /// <summary>
        /// Calling this triggers the one-time unread id fetch if it has not happened yet.
        /// </summary>
        public async Task<bool> AreEmailsAvailable()
        {
            return (await GetUniqueIds()).Count > 0;
        }

        public Task Disconnect()
        {
            return Task.CompletedTask;//does nothing
        }
    }
}
