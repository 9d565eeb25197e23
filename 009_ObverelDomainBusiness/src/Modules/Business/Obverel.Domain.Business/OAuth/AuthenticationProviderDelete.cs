/*
 * Deletes an authentication provider after checking that the caller holds the delete claim. A
 * failed check comes back as an Unauthorized info message rather than an exception. Any exception
 * from the authorizer or repository is logged with the provider id and returned as a generic Error
 * message.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models;
using System;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.OAuth;

public class AuthenticationProviderDeleteInteractor : IAuthenticationProviderDeleteInteractor
{
    private readonly IAuthenticationProvidersRepository _repository;
    private readonly ILogger<AuthenticationProviderDeleteInteractor> _logger;
    private readonly IClaimsAuthorizer _claimsAuthorizer;

    public AuthenticationProviderDeleteInteractor(ILogger<AuthenticationProviderDeleteInteractor> logger,
        IClaimsAuthorizer claimsAuthorizer,
        IAuthenticationProvidersRepository repository)
    {
        _logger = logger;
        _claimsAuthorizer = claimsAuthorizer;
        _repository = repository;
    }

    public async Task<ServiceLayerResponse> Delete(Guid providerId, IUserIds user, CancellationToken cancellationToken)
    {
        try
        {
            // Authorization is checked before the repository is touched, so an unauthorized caller
            // never reaches the delete call.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.DeleteAuthenticationProvider, user))
            {
                return new ServiceLayerResponse().AddInfo<Unauthorized>("You do not have permission to delete this authentication provider.");
            }

            // The caller's id is passed along with the delete; an empty response with no info
            // means success.
            await _repository.Delete(providerId, user.Id, cancellationToken);
            return new ServiceLayerResponse();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error deleting authentication provider with ID {ProviderId}", providerId);
            return new ServiceLayerResponse().AddInfo<Error>("An error occurred while deleting the authentication provider.");
        }
    }
}
