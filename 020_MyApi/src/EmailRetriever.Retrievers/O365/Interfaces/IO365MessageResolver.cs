/*
 * Turns a Microsoft Graph message, with its file and embedded attachments, into the retriever's
 * email model, and can keep the To addresses.
 */
using System.Collections.Generic;
using Microsoft.Graph;
using Microsoft.Graph.Models;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.O365.Interfaces
{
    public interface IO365MessageResolver
    {
        Email ConvertToEmail(Message message, IEnumerable<FileAttachment> attachments, IEnumerable<EmbeddedAttachment> embeddedAttachments,
            string id, bool shouldIncludeToAddresses = false, params string[] mailboxAddresses);
    }
}
