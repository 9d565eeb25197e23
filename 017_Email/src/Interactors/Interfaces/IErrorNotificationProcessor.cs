/*
 * Sends error notifications asynchronously. One covers a failed email with its sender, subject and
 * body; the other covers a mailbox failure, whose text counts as non-HTML unless stated otherwise.
 */
using System.Threading.Tasks;

namespace Obverel.Services.Email.Common.Interactors.Interfaces
{
	public interface IErrorNotificationProcessor
    {
	    Task SendEmailErrorNotification(string userId, string error, string fromAddress, string subject, string message, 
		    bool isMessageHtml);

        Task SendMailboxErrorNotification(string userId, string mailboxAccountId, string mailServer, int mailboxId, 
		    string errorMessage, bool isErrorMessageHtml = false);
    }
}
