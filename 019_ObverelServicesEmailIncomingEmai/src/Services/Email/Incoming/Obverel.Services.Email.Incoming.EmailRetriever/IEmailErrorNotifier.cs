using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    /// <summary>
    /// EmailProcessorFactory creates one notifier per mailbox and passes it that mailbox's
    /// settings.
    /// </summary>
    public interface IEmailErrorNotifier
    {
        /// <summary>Notifies the mailbox's notify user that an email could not be processed.</summary>
        Task SendEmailErrorNotification(string error, Retrievers.Email email);
    }
}
