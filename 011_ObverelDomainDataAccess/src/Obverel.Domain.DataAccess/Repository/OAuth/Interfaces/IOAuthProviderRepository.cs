/*
 * Stores OAuth provider rows keyed by Guid. It offers filtered lists, paged reads, create and
 * update calls that hand back the row, and delete by ID with the initiating user.
 */
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;

public interface IOAuthProviderRepository : IExistingActiveEntityRepository<Guid>
{
    Task<IEnumerable<OAuthProviderRow>> Get(OAuthProviderFilter filter);

    Task<OAuthProviderRow> GetById(Guid id);
    Task<Paged<OAuthProviderRow>> GetPaged(OAuthProviderFilter filter);
    Task<OAuthProviderRow> Create(OAuthProviderRow provider);
    Task<OAuthProviderRow> Update(OAuthProviderRow provider);
    /// <summary>
    /// Sets the refresh token Guid held for the given provider.
    /// </summary>
    Task UpdateRefreshToken(Guid providerId, Guid refreshTokenId);
    Task Delete(Guid id, string initiatingUserId);
}
