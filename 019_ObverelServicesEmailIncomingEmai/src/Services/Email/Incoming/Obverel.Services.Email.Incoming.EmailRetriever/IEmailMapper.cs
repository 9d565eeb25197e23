using System.Threading.Tasks;
using Obverel.Services.Email.Incoming.Common;

namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    /// <summary>Maps a retrieved email to an incoming queue item.</summary>
    public interface IEmailMapper
    {
        /// <summary>
        /// EmailProcessorFactory creates one mapper per mailbox and passes it that mailbox's
        /// settings.
        /// </summary>
        Task<QueueItem> ToQueueItem(Retrievers.Email email);
    }
}
