/*
 * Hands out the email processor that serves a given mailbox.
 */
using Obverel.Services.Email.Common.Models;

namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    public interface IEmailProcessorFactory
    {
        IEmailProcessor GetEmailProcessorForMailbox(MailServerRetrievalSettings mailbox);
    }
}
