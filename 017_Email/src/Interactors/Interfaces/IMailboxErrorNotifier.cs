/*
 * Sends a mailbox error notification built from a mailbox's retrieval settings; the error text
 * defaults to non-HTML.
 */
using Obverel.Services.Email.Common.Models;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Common.Interactors.Interfaces
{
    public interface IMailboxErrorNotifier
    {
        Task SendMailboxErrorNotification(MailServerRetrievalSettings mailserverSettings, string errorMessage, bool isErrorMessageHtml = false);
    }
}
