/*
 * Declares API token storage: resolving a raw byte token to its validation record, creating a
 * token on behalf of an initiating user, listing or paging tokens by filter, and deleting one by
 * Guid.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Api;

namespace Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;

public interface IApiTokenRepository
{
    Task<TokenForValidation> GetUserForToken(byte[] token);
    Task CreateTokenForUser(CreatedApiToken tokenToCreate, string initiatingUserId);
    Task<IEnumerable<ApiToken>> Get(ApiTokenFilter filter);
    Task<Paged<ApiToken>> GetPaged(ApiTokenFilter filter);
    Task DeleteToken(Guid id);
}
