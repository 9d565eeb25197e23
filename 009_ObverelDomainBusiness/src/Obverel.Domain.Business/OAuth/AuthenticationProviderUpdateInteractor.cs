/*
 * Updates a stored authentication provider, either by switching only its active flag or by
 * replacing its settings from a request. Both public paths check the EditAuthenticationProviders
 * claim, build a complete SaveAuthenticationProviderRow and hand it to the repository's Update,
 * returning the saved provider in a ServiceLayerResponse. Any exception is logged and turned into
 * a generic error response. The full update also runs the request validator. For non-password
 * providers it rewrites the linked OAuth application and writes the client secret to secure
 * storage before the provider row is saved.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;
using Obverel.Domain.SecureStorage.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.OAuth;

public class AuthenticationProviderUpdateInteractor : IAuthenticationProviderUpdateInteractor
{
    private readonly ILogger<AuthenticationProviderUpdateInteractor> _logger;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IAuthenticationProvidersRepository _authenticationProvidersRepository;
    /// <summary>
    /// Secure storage for OAuth client secrets; the application keeps only the id returned or
    /// reused by SaveOrUpdateSecret.
    /// </summary>
    private readonly ISecureStorage _secureDataInteractor;
    private readonly IValidator<UpdateAuthenticationProviderRequest> _requestValidator;

    public AuthenticationProviderUpdateInteractor(
        ILogger<AuthenticationProviderUpdateInteractor> logger,
        IClaimsAuthorizer claimsAuthorizer,
        IAuthenticationProvidersRepository authenticationProvidersRepository,
        IValidator<UpdateAuthenticationProviderRequest> requestValidator,
        ISecureStorage secureDataInteractor)
    {
        _logger = logger;
        _claimsAuthorizer = claimsAuthorizer;
        _authenticationProvidersRepository = authenticationProvidersRepository;
        _requestValidator = requestValidator;
        _secureDataInteractor = secureDataInteractor;
    }

    /// <summary>
    /// Only IsActive takes a new value; every other column is copied from the stored provider,
    /// because Update receives the whole row built here.
    /// </summary>
    public async Task<ServiceLayerResponse<ViewAuthenticationProvider>> SetActive(
        Guid providerId, 
        bool isActive, 
        IUserIds initiatingUser, 
        CancellationToken cancellationToken)
    {
        try
        {
            // Failed authorization returns a response carrying Unauthorized info instead of
            // throwing, and nothing is read or written.
            if (!await _claimsAuthorizer.Authorize(Models.Authorization.AuthorizationClaim.EditAuthenticationProviders, initiatingUser))
            {
                return new ServiceLayerResponse<ViewAuthenticationProvider>().AddInfo<Unauthorized>("User is not authorized to update authentication providers");
            }

            var existing = await _authenticationProvidersRepository.GetByIdInternal(providerId, cancellationToken);
            // An unknown id yields an Error info entry before any write happens.
            if (existing == null)
            {
                return new ServiceLayerResponse<ViewAuthenticationProvider>().AddInfo<Error>("Authentication provider not found.");
            }

            var providerRow = new SaveAuthenticationProviderRow
            {
                IsActive = isActive,
                Id = existing.Id,
                ButtonName = existing.ButtonName,
                ButtonBackgroundColor = existing.ButtonBackgroundColor,
                ButtonHoverBackgroundColor = existing.ButtonHoverBackgroundColor,
                ButtonTextColor = existing.ButtonTextColor,
                ButtonBorderColor = existing.ButtonBorderColor,
                Domain = existing.Domain,
                ProviderType = existing.ProviderType,
                ApplicationId = existing.ApplicationId
            };

            var result = await _authenticationProvidersRepository.Update(providerRow, initiatingUser.Id, cancellationToken);

            _logger.LogDebug("Updated authentication provider with ID: {ProviderId}", result.Id);

            return new ServiceLayerResponse<ViewAuthenticationProvider>(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An error occurred while updating the authentication provider.");

            return new ServiceLayerResponse<ViewAuthenticationProvider>().AddInfo<Error>("An error occurred while updating the authentication provider.");
        }
    }

    /// <summary>
    /// Validate must succeed first; the secret and OAuth application writes happen before the
    /// provider row itself is updated.
    /// </summary>
    public async Task<ServiceLayerResponse<ViewAuthenticationProvider>> Update(
        UpdateAuthenticationProviderRequest request, 
        IUserIds initiatingUser,
        CancellationToken cancellationToken)
    {
        try
        {
            var validationResult = await Validate(request, initiatingUser, cancellationToken);
            if (validationResult.HasErrors)
            {
                // The validation response is returned as is, so the caller sees the authorization
                // or validator messages gathered in it.
                return validationResult;
            }

            // This result is not null-checked; if no provider is found, reading its fields on the
            // next line throws, and the catch block returns the generic error.
            var existing = await _authenticationProvidersRepository.GetByIdInternal(request.Id, cancellationToken);
            // The stored application id and secret id are passed so that the already linked
            // application and secret are updated in place.
            var applicationId = await SaveOauthApplication(existing.ApplicationId, existing.ClientSecretId, request, initiatingUser, cancellationToken);

            // Unlike SetActive, every display field comes from the request, and ApplicationId
            // comes from SaveOauthApplication.
            var providerRow = new SaveAuthenticationProviderRow
            {
                IsActive = request.IsActive,
                Id = request.Id,
                ButtonName = request.ButtonName,
                ButtonBackgroundColor = request.ButtonBackgroundColor,
                ButtonHoverBackgroundColor = request.ButtonHoverBackgroundColor,
                ButtonTextColor = request.ButtonTextColor,
                ButtonBorderColor = request.ButtonBorderColor,
                Domain = request.Domain,
                ProviderType = request.ProviderType,
                ApplicationId = applicationId
            };

            var result = await _authenticationProvidersRepository.Update(providerRow, initiatingUser.Id, cancellationToken);

            _logger.LogDebug("Updated authentication provider with ID: {ProviderId}", result.Id);

            return new ServiceLayerResponse<ViewAuthenticationProvider>(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An error occurred while updating the authentication provider.");

            return new ServiceLayerResponse<ViewAuthenticationProvider>().AddInfo<Error>("An error occurred while updating the authentication provider.");
        }
    }

    /// <summary>
    /// Authorization is checked first and short-circuits, so the validator runs only for an
    /// authorized user; its findings are added to the same response.
    /// </summary>
    private async Task<ServiceLayerResponse<ViewAuthenticationProvider>> Validate(
        UpdateAuthenticationProviderRequest request,
        IUserIds initiatingUserId,
        CancellationToken cancellationToken = default)
    {
        var response = await new ServiceLayerResponse<ViewAuthenticationProvider>().Authorize(
            _claimsAuthorizer,
            Models.Authorization.AuthorizationClaim.EditAuthenticationProviders,
            initiatingUserId,
            "User is not authorized to update authentication providers");

        if (response.HasErrors)
        {
            return response;
        }

        return await response.AddValidationAsync(_requestValidator, request, cancellationToken);
    }

    /// <summary>
    /// Password providers skip the OAuth step and return the request's ApplicationId when it is
    /// given, or else the stored one. For example, a null request value with stored id A returns A.
    /// Other provider types keep and return the passed applicationId after overwriting that
    /// application's settings.
    /// </summary>
    private async Task<Guid> SaveOauthApplication(
        Guid applicationId, 
        Guid? secretId,
        UpdateAuthenticationProviderRequest request, 
        IUserIds initiatingUserId,
        CancellationToken cancellationToken)
    {
        if (request.ProviderType == Models.AuthenticationProvider.ProviderType.Password)
        {
            return request.ApplicationId ?? applicationId;
        }

        _logger.LogDebug("Updating OAuth application with client ID: {ClientId}", request.ClientId);

        // SaveOrUpdateSecret runs while this initializer is evaluated, so the secret is written
        // before the repository call below. If that call fails, nothing here reverts the secret
        // change.
        var oAuthApplicationRequest = new Models.AuthenticationProvider.AuthenticationOauthApplication
        {
            Name = request.Name,
            ProviderUrl = request.ProviderUrl,
            DiscoveryUrl = request.DiscoveryUrl,
            TokenUrl = request.TokenUrl,
            Scopes = request.Scopes,
            ClientId = request.ClientId,
            ClientSecretId = await SaveOrUpdateSecret(secretId, request)
        };

        await _authenticationProvidersRepository.UpdateAuthenticationOauthApplication(
            applicationId, 
            oAuthApplicationRequest, 
            initiatingUserId.Id, 
            cancellationToken);

        return applicationId;
    }

    /// <summary>
    /// Returns the secret id the application should reference: it reuses, creates or overwrites the
    /// secret depending on the request and the stored id.
    /// </summary>
    private async Task<Guid> SaveOrUpdateSecret(Guid? secretId, UpdateAuthenticationProviderRequest request)
    {
        // A blank secret keeps the current one. If no secret id is stored, secretId!.Value throws
        // InvalidOperationException, which Update turns into the generic error.
        if (string.IsNullOrWhiteSpace(request.ClientSecret))
        {
            return secretId!.Value;
        }

        // With no stored secret, SaveAsync creates a new entry and its returned id becomes the
        // application's ClientSecretId.
        if (!secretId.HasValue)
        {
            return await _secureDataInteractor.SaveAsync(request.ClientSecret);
        }

        // An existing secret is overwritten under the same id, so the application's reference
        // stays unchanged.
        await _secureDataInteractor.UpdateAsync(request.ClientSecret, secretId.Value);
        return secretId.Value;
    }
}
