/*
 * Loads the connection and retrieval settings of every mailbox configured for the site.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.Models;

namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    public interface IMailboxConnectionSettingsRepository
    {
        Task<IEnumerable<MailServerRetrievalSettings>> GetAllMailboxes();
    }
}
