/*
 * Abstracts a POP mail connection: connecting and disconnecting, listing unseen message ids,
 * fetching a message as a MimeKit MimeMessage, and deleting by index.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MimeKit;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Pop
{
    public interface IPopClientWrapper
    {
        Task<MimeMessage> GetInboxMessageById(int id);
        Task<IEnumerable<string>> GetUnseenEmailIds();
        Task ConnectToMailServer();
        Task DeleteEmail(int index);
        Task Disconnect();
        bool IsConnected { get; }
    }
}
