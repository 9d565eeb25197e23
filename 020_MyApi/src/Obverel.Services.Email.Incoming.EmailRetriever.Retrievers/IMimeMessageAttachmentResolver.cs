/*
 * Extracts the file attachments of a MimeKit message as email attachments.
 */
using System.Collections.Generic;
using MimeKit;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    public interface IMimeMessageAttachmentResolver
    {
        IList<EmailAttachment> GetAttachments(MimeMessage mimeMessage);
    }
}
