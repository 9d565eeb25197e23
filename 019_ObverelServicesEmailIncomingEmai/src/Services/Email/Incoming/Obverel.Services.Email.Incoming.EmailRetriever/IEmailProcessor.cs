using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    /// <summary>
    /// Retrieves the emails of one mailbox, checks each one and adds it to the incoming queue.
    /// </summary>
    public interface IEmailProcessor
    {
        /// <summary>Processes every available email of the mailbox.</summary>
        /// <returns>The count of emails processed.</returns>
        Task<int> ProcessEmails();
    }
}
