/*
 * Activatable storage for incoming-email tokens. It reads all tokens or one by id, and inserts,
 * updates and deletes a token object, each write taking an initiating user id. It also checks a
 * mapping name's uniqueness against a token id and deletes a token tied to a user-defined field
 * iid.
 */
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models.Email;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IIemEmailTokenRepository : IActivatable
    {
        Task<IEnumerable<IncomingEmailTokens>> GetAllEmailTokens();

        Task<IncomingEmailTokens> GetTokenByID(int id);

        Task UpdateToken(IncomingEmailTokens token, string initiatingUserId);
        Task InsertToken(IncomingEmailTokens token, string initiatingUserId);
        Task DeleteToken(IncomingEmailTokens token, string initiatingUserId);

        Task<bool> IsUnique(int tokenId, string tokenMappingName);

        Task DeleteUserDefinedFieldToken(int userDefinedFieldIid, string initiatingUserId);
    }
}
