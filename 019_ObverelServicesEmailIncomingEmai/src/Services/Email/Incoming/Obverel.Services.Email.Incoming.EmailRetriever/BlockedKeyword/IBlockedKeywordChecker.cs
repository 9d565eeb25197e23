using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetriever.BlockedKeyword;

/// <summary>
/// An empty result means no blocked keyword was found in the sender or subject.
/// </summary>
public interface IBlockedKeywordChecker
{
    /// <summary>The blocked keywords found in the sender or the subject of the email.</summary>
    Task<IEnumerable<string>> ContainsBlockedKeyword(Retrievers.Email? emailToCheck);
}
