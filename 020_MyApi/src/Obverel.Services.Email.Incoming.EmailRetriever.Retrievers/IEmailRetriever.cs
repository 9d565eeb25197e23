using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    /// <summary>
    /// Reads the emails of one mailbox, one after the other.
    /// </summary>
    public interface IEmailRetriever
    {
        /// <summary>
        /// Members are listed in call order: connect, read while emails are available, mark each
        /// one processed, then disconnect.
        /// </summary>
        Task Connect();
        Task<bool> AreEmailsAvailable();
        Task<Email> GetNextEmail();
        Task MarkEmailAsProcessed(Email email);
        Task Disconnect();
    }
}
