/*
 * Creates an authentication provider in steps. It checks that the caller holds the create claim
 * and that the request passes its validator. It then stores or reuses an OAuth application, adds
 * the provider row that points at that application, and inserts default claim-to-user-property
 * mappings chosen by provider type. SaveOauthApplication must run before the provider row is
 * added, because the row needs the application id. The id returned by that add is what the mapping
 * inserts key on. Any exception along the way is logged and turned into a failed
 * ServiceLayerResponse instead of reaching the caller.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.AuthenticationProvider;
using Obverel.Domain.Models.OAuth;
using Obverel.Domain.SecureStorage.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Models.IdentityManagement;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.OAuth;

public class AuthenticationProviderCreateInteractor : IAuthenticationProviderCreateInteractor
{
    private readonly ILogger<AuthenticationProviderCreateInteractor> _logger;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IAuthenticationProvidersRepository _authenticationProvidersRepository;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly ISecureStorage _secureDataInteractor;
    private readonly IValidator<CreateAuthenticationProviderRequest> _requestValidator;
    private readonly IActiveDirectoryUserMappingRepository _adUserMappingRepository;

    /// <summary>
    /// Default ADFS claim names, each paired with a mappable user property id. AddDefaultMappings
    /// inserts all ten for an Adfs provider, after any user-defined field mappings.
    /// </summary>
    private readonly IList<(int, string)> _defaultAdfsUserPropertyMapping = new List<(int, string)>
    {
        (1, "GivenName"),
        (2, "LastName"),
        (4, "StreetAddress1"),
        (5, "StreetAddress2"),
        (6, "City"),
        (7, "StateName"),
        (8, "PostalCode"),
        (9, "CountryName"),
        (10, "Email"),
        (12, "TelephoneNumber")
    };

    /// <summary>
    /// Holds the same three pairs as the generic OAuth list below; editing one list leaves the
    /// other provider type's defaults unchanged.
    /// </summary>
    private readonly List<(int PropertyId, string Claim)> _defaultAzureAdUserPropertyMapping = new()
    {
        (1, "given_name"),
        (2, "family_name"),
        (10, "email")
    };

    private readonly List<(int PropertyId, string Claim)> _defaultOauthUserPropertyMapping = new()
    {
        (1, "given_name"),
        (2, "family_name"),
        (10, "email")
    };

    public AuthenticationProviderCreateInteractor(
        ILogger<AuthenticationProviderCreateInteractor> logger,
        IClaimsAuthorizer claimsAuthorizer,
        IAuthenticationProvidersRepository authenticationProvidersRepository,
        IApplicationParameterInteractor applicationParameterInteractor,
        ISecureStorage secureDataInteractor,
        IValidator<CreateAuthenticationProviderRequest> requestValidator,
        IActiveDirectoryUserMappingRepository adUserMappingRepository)
    {
        _logger = logger;
        _claimsAuthorizer = claimsAuthorizer;
        _authenticationProvidersRepository = authenticationProvidersRepository;
        _applicationParameterInteractor = applicationParameterInteractor;
        _secureDataInteractor = secureDataInteractor;
        _requestValidator = requestValidator;
        _adUserMappingRepository = adUserMappingRepository;
    }

    /// <summary>
    /// If the authorization or validation response has errors, it is returned unchanged. Otherwise
    /// the response carries the provider returned by the repository add.
    /// </summary>
    public async Task<ServiceLayerResponse<ViewAuthenticationProvider>> Create(CreateAuthenticationProviderRequest request,
        IUserIds initiatingUserId, CancellationToken cancellationToken = default)
    {
        try
        {
            var validationResult = await Validate(request, initiatingUserId, cancellationToken);

            if (validationResult.HasErrors)
            {
                return validationResult;
            }

            // For Azure AD this is the id sent in the request; for other types a new application
            // row is saved. A missing Azure AD id throws here and ends in the catch below.
            var applicationId = await SaveOauthApplication(request, initiatingUserId, cancellationToken);

            var createRequest = new SaveAuthenticationProviderRow
            {
                IsActive = request.IsActive,
                ButtonName = request.ButtonName,
                ButtonBackgroundColor = request.ButtonBackgroundColor,
                ButtonHoverBackgroundColor = request.ButtonHoverBackgroundColor,
                ButtonTextColor = request.ButtonTextColor,
                ButtonBorderColor = request.ButtonBorderColor,
                Domain = request.Domain,
                ProviderType = request.ProviderType,
                ApplicationId = applicationId
            };

            // The provider is saved before its mappings because every mapping row needs
            // provider.Id.
            var provider = await _authenticationProvidersRepository.Add(createRequest, initiatingUserId.Id, cancellationToken);
            _logger.LogDebug("Created authentication provider with ID: {ProviderId}", provider.Id);
            // An Unknown or unlisted provider type throws inside AddDefaultMappings after the
            // provider row was added; the catch below reports it as an error.
            await AddDefaultMappings(provider.Id, request.ProviderType, initiatingUserId.Id);
            return new ServiceLayerResponse<ViewAuthenticationProvider>(provider);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error creating authentication provider");
            return new ServiceLayerResponse<ViewAuthenticationProvider>().HandleException();
        }
    }

    /// <summary>
    /// Mappings are inserted one at a time in list order. For Adfs, the user-defined field mappings
    /// go in before the ten standard ones.
    /// </summary>
    private async Task AddDefaultMappings(Guid providerId, Models.AuthenticationProvider.ProviderType type, string initiatingUserId)
    {
        _logger.LogDebug("Adding default mappings for provider {ProviderId} of type {ProviderType}", providerId, type);
        switch (type)
        {
            case Models.AuthenticationProvider.ProviderType.Adfs:
                await AddUdfPropertyMappings(providerId, initiatingUserId);
                await AddUserProperties(providerId, _defaultAdfsUserPropertyMapping, initiatingUserId);
                break;
            case Models.AuthenticationProvider.ProviderType.AzureAd:
                await AddUserProperties(providerId, _defaultAzureAdUserPropertyMapping, initiatingUserId);
                break;
            case Models.AuthenticationProvider.ProviderType.OauthGeneric:
                await AddUserProperties(providerId, _defaultOauthUserPropertyMapping, initiatingUserId);
                break;
            case Models.AuthenticationProvider.ProviderType.Unknown:
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Awaits each insert before starting the next, so inserts run one after another; an empty list
    /// inserts nothing.
    /// </summary>
    private async Task AddUserProperties(Guid authenticationProviderId, IEnumerable<(int PropertyId, string Claim)> mappings, string userId)
    {
        foreach (var (propertyId, claim) in mappings)
        {
            await AddUserProperty(authenticationProviderId, claim, propertyId, userId);
        }
    }

    /// <summary>
    /// The insert gets a default cancellation token, so the token passed to Create does not reach
    /// mapping inserts. ModifiedBy records the initiating user's id string.
    /// </summary>
    private Task AddUserProperty(Guid providerId, string claim, int userPropertyId, string initiatingUserId)
    {
        _logger.LogDebug("Adding user property mapping for provider {ProviderId}, claim {Claim}, user property {UserPropertyId}",
            providerId, claim, userPropertyId);
        return _authenticationProvidersRepository.InsertUserPropertyMapping(new UserPropertyMapping
            {
                AuthenticationProviderId = providerId,
                Claim = claim,
                MappableUserPropertyId = userPropertyId,
                ModifiedBy = initiatingUserId
            },
            default);
    }

    private async Task AddUdfPropertyMappings(Guid providerId, string initiatingUserId)
    {
        // Searches with ReturnAll set, and every returned Active Directory user mapping is
        // considered below.
        var maps = await _adUserMappingRepository.Search(new ActiveDirectoryUserMappingFilter
        {
            ReturnAll = true
        });

        // Only user-defined fields 1, 2 and 3 have a switch, each read as a boolean application
        // parameter.
        var userDefinedFieldSettings = new Dictionary<int, bool>
        {
            {
                1, _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                    Globals.ApplicationParameter.ActiveDirectoryUseUserDefinedField1)
            },
            {
                2, _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                    Globals.ApplicationParameter.ActiveDirectoryUseUserDefinedField2)
            },
            {
                3, _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                    Globals.ApplicationParameter.ActiveDirectoryUseUserDefinedField3)
            }
        };

        foreach (var map in maps.Items)
        {
            // A mapping is added only when its field id is one of the three keys and its switch is
            // true; other ids fail TryGetValue and are skipped. The property id is the field id
            // plus 12, so field 2 maps to property 14. The claim is the mapping's PropertyName.
            if (userDefinedFieldSettings.TryGetValue(map.UserDefinedFieldId, out var useField) && useField)
            {
                await AddUserProperty(providerId, map.PropertyName, map.UserDefinedFieldId + 12, initiatingUserId);
            }
        }
    }

    private async Task<ServiceLayerResponse<ViewAuthenticationProvider>> Validate(CreateAuthenticationProviderRequest request, IUserIds initiatingUserId, CancellationToken cancellationToken = default)
    {
        // Authorization runs first; when it fails, the validator is never called and the
        // unauthorized response is returned as is.
        var authResult = await new ServiceLayerResponse<ViewAuthenticationProvider>().Authorize(_claimsAuthorizer, AuthorizationClaim.CreateAuthenticationProvider, initiatingUserId, "User is not authorized to create authentication providers");

        if (authResult.HasErrors)
        {
            return authResult;
        }

        // Validation results are added to the same response, so Create checks a single HasErrors
        // for both checks.
        return await authResult.AddValidationAsync(_requestValidator, request, cancellationToken);
    }

    private async Task<Guid> SaveOauthApplication(CreateAuthenticationProviderRequest request, IUserIds initiatingUserId, CancellationToken cancellationToken)
    {
        // Azure AD reuses an application id from the request, so no client secret is stored and no
        // application row is written for it.
        if (request.ProviderType == Models.AuthenticationProvider.ProviderType.AzureAd)
        {
            if (!request.ApplicationId.HasValue)
            {
                _logger.LogError("ApplicationId is required for Azure AD provider type");
                throw new ArgumentNullException(nameof(request.ApplicationId),
                    "ApplicationId is required for Azure AD provider type");
            }
            return request.ApplicationId.Value;
        }

        _logger.LogDebug("Saving OAuth application with client ID: {ClientId}", request.ClientId);
        // The client secret is saved to secure storage first, and the application row keeps only
        // the returned ClientSecretId, not the secret value.
        var secureDataId = await _secureDataInteractor.SaveAsync(request.ClientSecret);

        var app = new AuthenticationOauthApplication
        {
            Name = request.Name,
            ProviderUrl = request.ProviderUrl,
            DiscoveryUrl = request.DiscoveryUrl,
            TokenUrl = request.TokenUrl,
            Scopes = request.Scopes,
            ClientId = request.ClientId,
            ClientSecretId = secureDataId
        };

        // Returns the id the repository gives the new application, which becomes the provider's
        // ApplicationId.
        return await _authenticationProvidersRepository.AddAuthenticationOauthApplication(app, initiatingUserId.Id, cancellationToken);
    }
}
