/*
 * Declares storage for authentication providers, and every call takes an optional
 * CancellationToken. Lookups by Guid or by domain return a nullable view, with an internal variant
 * by id, and Search returns a paged view for a root filter. Add returns the saved view, while
 * Update returns a nullable one; both take a SaveAuthenticationProviderRow and the initiating user
 * id. OAuth applications are added, yielding their Guid, and updated through their own calls, and
 * Delete takes the provider id and the user id.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;
using AuthenticationProvider = Obverel.Domain.Models.AuthenticationProvider;

namespace Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;

public interface IAuthenticationProvidersRepository
{
    Task<ViewAuthenticationProvider?> GetById(Guid id, CancellationToken cancellationToken = default);
    Task<ViewAuthenticationProvider?> GetByDomain(string domain, CancellationToken cancellationToken = default);
    Task<ViewAuthenticationProviderInternal?> GetByIdInternal(Guid id, CancellationToken cancellationToken = default);
    Task<Paged<ViewAuthenticationProvider>> Search(AuthenticationProviderRootFilter rootFilter, CancellationToken cancellationToken = default);
    Task<ViewAuthenticationProvider> Add(SaveAuthenticationProviderRow authenticationProvider, string initiatingUserId, CancellationToken cancellationToken = default);
    /// <summary>
    /// Unlike Add, the result is nullable, so callers must handle the case where no view comes
    /// back.
    /// </summary>
    Task<ViewAuthenticationProvider?> Update(SaveAuthenticationProviderRow authenticationProvider, string initiatingUserId, CancellationToken cancellationToken = default);
    Task<Guid> AddAuthenticationOauthApplication(AuthenticationProvider.AuthenticationOauthApplication authenticationProvider, string initiatingUserId, CancellationToken cancellationToken = default);
    Task UpdateAuthenticationOauthApplication(Guid id, AuthenticationProvider.AuthenticationOauthApplication authenticationProvider, string initiatingUserId, CancellationToken cancellationToken = default);
    /// <summary>
    /// Adding anything other than adfs mapping is unsupported. Convenient to have this for testing though.
    /// </summary>
    Task<Guid> InsertUserPropertyMapping(AuthenticationProvider.UserPropertyMapping mapping, CancellationToken cancellationToken = default);
    Task Delete(Guid providerId, string userId, CancellationToken cancellationToken = default);
}
