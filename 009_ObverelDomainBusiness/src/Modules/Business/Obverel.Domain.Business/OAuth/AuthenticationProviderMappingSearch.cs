/*
 * Gathers every mapping set stored for one authentication provider, plus the list of user
 * properties that can be mapped, into a single ViewProviderMappings. The caller must hold the edit
 * claim, not a view claim, to read them. Unauthorized callers get an Unauthorized info message,
 * and any exception is logged and returned as an Error message.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.AuthenticationProvider;
using System;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.OAuth;

public class AuthenticationProviderMappingSearchInteractor : IAuthenticationProviderMappingSearchInteractor
{
    private readonly IAuthenticationProviderMappingRepository _authenticationProviderMappingRepository;
    private readonly ILogger<AuthenticationProviderMappingSearchInteractor> _logger;
    private readonly IClaimsAuthorizer _claimsAuthorizer;

    public AuthenticationProviderMappingSearchInteractor(IAuthenticationProviderMappingRepository authenticationProviderMappingRepository,
        ILogger<AuthenticationProviderMappingSearchInteractor> logger,
        IClaimsAuthorizer claimsAuthorizer)
    {
        _authenticationProviderMappingRepository = authenticationProviderMappingRepository;
        _logger = logger;
        _claimsAuthorizer = claimsAuthorizer;
    }

    public async Task<ServiceLayerResponse<ViewProviderMappings>> Search(Guid providerId, IUserIds user,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // Reading mappings is gated on EditAuthenticationProviders, so a user who can only
            // view providers is refused here.
            var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.EditAuthenticationProviders, user);

            if (!authorized)
            {
                return new ServiceLayerResponse<ViewProviderMappings>().AddInfo<Unauthorized>("User is not authorized to edit Authentication Providers");
            }

            // The six repository calls are awaited one after another, not in parallel. If any
            // throws, no partial result is returned and the catch reports an error.
            // MappableUserProperties does not depend on providerId, and none of these calls
            // receives the cancellation token.
            var mappings = new ViewProviderMappings
            {
                Departments = await _authenticationProviderMappingRepository.GetDepartmentMappingsForProvider(providerId),
                Templates = await _authenticationProviderMappingRepository.GetTemplateMappingsForProvider(providerId),
                Organizations = await _authenticationProviderMappingRepository.GetOrganizationMappingsForProvider(providerId),
                Locations = await _authenticationProviderMappingRepository.GetLocationMappingsForProvider(providerId),
                UserProperties = await _authenticationProviderMappingRepository.GetUserPropertyMappingsForProvider(providerId),
                MappableUserProperties = await _authenticationProviderMappingRepository.GetMappableUserProperties()
            };

            return new ServiceLayerResponse<ViewProviderMappings>(mappings);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error occurred while searching for authentication provider mappings.");
            return new ServiceLayerResponse<ViewProviderMappings>().AddInfo<Error>("Error occurred while searching for authentication provider mappings.");
        }
    }
}
