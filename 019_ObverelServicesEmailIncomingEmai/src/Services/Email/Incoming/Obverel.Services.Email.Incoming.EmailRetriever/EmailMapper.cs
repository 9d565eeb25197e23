/*
 * Turns a retrieved Email into a QueueItem for the incoming queue. The mailbox id comes from the
 * injected settings. Attachments are mapped only when the parameters repository reports that
 * attachments are enabled.
 */
namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
    using Obverel.Services.Email.Common.Models;
    using Obverel.Services.Email.Incoming.Common;
    using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using static Obverel.Services.Email.Incoming.Common.QueueItem;

    /// <summary>
    /// <inheritdoc cref="IEmailMapper"/>
    /// </summary>
    public class EmailMapper : IEmailMapper
    {
        private readonly MailServerRetrievalSettings _mailServerRetrievalSettings;
        private readonly IParametersRepository _parametersRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailMapper"/> class.
        /// </summary>
        /// <param name="mailServerRetrievalSettings">Settings for the mail server (db to check for keywords)</param>
        /// <param name="parametersRepository">Parameters repository</param>
        public EmailMapper(
            MailServerRetrievalSettings mailServerRetrievalSettings,
            IParametersRepository parametersRepository)
        {
            _mailServerRetrievalSettings = mailServerRetrievalSettings;
            _parametersRepository = parametersRepository;
        }

        /// <inheritdoc/>
        public async Task<QueueItem> ToQueueItem(Retrievers.Email email)
        {
            // The null check runs first, before any member of email is read.
            if (email is null)
            {
                throw new ArgumentNullException(nameof(email));
            }

            // No identity is assigned here, so the QueueItem is built with a null Guid.
            var identity = default(Guid?);
            var mailboxId = _mailServerRetrievalSettings.MailboxId;
            var body = email.Body;
            var isHtmlBody = email.IsHtmlBody;
            // A null, empty or whitespace-only subject is stored as "No Subject".
            var subject = string.IsNullOrWhiteSpace(email.Subject) ? "No Subject" : email.Subject;
            var author = email.FromAddress;
            var authorName = email.FromName;
            // Each CC entry is a pair of address (Item1) and display name (Item2). A null
            // CcAddresses stays null instead of becoming an empty list.
            var ccAddresses = email.CcAddresses?.Select(address => new QueueItem.CcEmailAddress { Address = address.Item1, Name = address.Item2 }).ToList();
            // The attachment setting is read again on every call, so a change to it takes effect
            // on the next email.
            var attachments = await MapAttachments(email.Attachments);

            return new QueueItem(identity, mailboxId, body, isHtmlBody, subject, author, authorName, ccAddresses, attachments);
        }

        private async Task<IEnumerable<Attachment>> MapAttachments(IEnumerable<EmailAttachment> emailAttachments)
        {
            // When attachments are enabled but the email's attachment list is null, null is
            // returned. When attachments are disabled, an empty sequence is returned whatever the
            // email holds.
            if (await _parametersRepository.IsAttachmentsEnabled())
            {
                // Each attachment's size is its data length, or 0 when Data is null. For example,
                // a 2048-byte file gives size 2048.
                return emailAttachments?.Select(m =>
                    new DataAttachment(
                        m.Id,
                        Guid.Empty,
                        m.FileName,
                        m.Data?.Length ?? 0,
                        m.Data))
                    .ToList();
            }

            return Enumerable.Empty<Attachment>();
        }
    }
}
