/*
 * Reads the site's blocked keywords, separately for sender addresses and for subjects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetriever.BlockedKeyword;

public interface IBlockedKeywordsRepository
{
    Task<IEnumerable<BlockedKeyword>> GetAllFromAddressKeywords();

    Task<IEnumerable<BlockedKeyword>> GetAllSubjectKeywords();
}
