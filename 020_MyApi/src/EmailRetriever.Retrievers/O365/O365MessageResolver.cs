/*
 * Turns a Microsoft Graph message and its already-fetched attachments into the application's
 * Email. Recipients come from ExtractEmailAddresses, which drops the mailbox's own addresses. CC
 * recipients are always included, and To recipients only when the caller asks for them. File
 * attachments and embedded item attachments are each mapped by a MapAttachment overload and then
 * merged into a single attachment sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Graph;
using Microsoft.Graph.Models;

using IO365MessageResolver = Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.O365.Interfaces.IO365MessageResolver;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.O365
{
    public class O365MessageResolver: IO365MessageResolver
    {
        public Email ConvertToEmail(
            Message message, 
            IEnumerable<FileAttachment> attachments, 
            IEnumerable<EmbeddedAttachment> embeddedAttachments,
            string id, 
            bool shouldIncludeToAddresses = false, 
            params string[] mailboxAddresses)
        {
            // ExtractEmailAddresses returns null when the recipient collection is null, so an
            // empty list is substituted to keep the later Union from receiving null.
            var ccAddresses = ExtractEmailAddresses(message.CcRecipients, mailboxAddresses) ?? new List<(string, string)>();
            var toAddresses = (shouldIncludeToAddresses ? ExtractEmailAddresses(message.ToRecipients, mailboxAddresses) : null) ?? new List<(string, string)>();
            // The body counts as HTML for any content type other than Text. The timestamp falls
            // back from sent time to received time to the current UTC time. Union also collapses a
            // tuple that appears in both CC and To into one entry.
            return new Email(
                id,
                message.Subject,
                message.Body.Content,
                message.From?.EmailAddress.Address,
                message.From?.EmailAddress.Name,
                message.Body.ContentType != BodyType.Text,
                message.SentDateTime ?? (message.ReceivedDateTime ?? DateTimeOffset.UtcNow),
                ccAddresses.Union(toAddresses).ToList(),
                attachments.Select(MapAttachment)
                .Union(embeddedAttachments.Select(MapAttachment))
            );
        }

        /// <summary>
        /// Returns null for null recipients; otherwise yields (address, name) pairs lazily, leaving
        /// out any whose address matches a mailbox address.
        /// </summary>
        public IEnumerable<(string address, string name)> ExtractEmailAddresses(IEnumerable<Recipient> recipients, string[] mailboxAddresses)
        {
            if (recipients == null)
            {
                return null;
            }

            var emailAddresses = recipients.Select(r => (r.EmailAddress.Address, r.EmailAddress.Name));
            if (emailAddresses == null)
            {
                return null;
            }

            return emailAddresses.Where(a => !mailboxAddresses.Contains(a.Address, StringComparer.InvariantCultureIgnoreCase));
        }

        private EmailAttachment MapAttachment(FileAttachment attachment)
        {
            return new EmailAttachment
            {
                FileName = attachment.Name,
                Data = attachment.ContentBytes
            };
        }

        /// <summary>
        /// ".eml" is appended to the item's name, so an embedded item named "Reply" becomes
        /// "Reply.eml".
        /// </summary>
        private EmailAttachment MapAttachment(EmbeddedAttachment attachment)
        {
            return new EmailAttachment
            {
                FileName = attachment.Name + ".eml",
                Data = attachment.Data
            };
        }
    }
}
