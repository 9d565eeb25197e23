/*
 * Declares generation of the token keys to exclude for a user identified by string id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Tokens.Interfaces
{
    public interface ITokenKeysToExcludeInteractor
    {
        Task<IEnumerable<string>> GenerateTokenKeysToExclude(string userId);
    }
}
