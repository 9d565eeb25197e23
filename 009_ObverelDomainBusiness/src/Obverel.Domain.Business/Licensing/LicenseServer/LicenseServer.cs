/*
 * Calls the remote licensing service to get a signed authorization or signed license details, or
 * to report that support access was enabled. Each public method posts through the shared Get
 * helper, whose host is picked by a feature flag, then unwraps the service's envelope of data plus
 * information messages. The authorization and details paths take the entry for the first requested
 * site from a reply keyed by numeric site id. They stop on validation messages, verify and decode
 * the signed JWT through the injected interactor, and reject a payload whose RequestId differs
 * from the request's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using Obverel.Domain.Business.Licensing.LicenseServer.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer.Models;
using Obverel.Domain.Business.SupportUser;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Licensing.LicenseServer;

public class LicenseServer : ILicenseServer
{
    private readonly IFeatureFlags _featureFlags;
    /// <summary>
    /// Verifies and decodes the signed tokens in the replies; its exceptions are not caught here
    /// and reach the caller.
    /// </summary>
    private readonly ILicensingServiceJwtInteractor _licensingServiceJwtInteractor;
    private readonly ILogger<LicenseServer> _logger;

    public LicenseServer(
        IFeatureFlags featureFlags,
        ILicensingServiceJwtInteractor licensingServiceJwtInteractor,
        ILogger<LicenseServer> logger
    )
    {
        _featureFlags = featureFlags;
        _licensingServiceJwtInteractor = licensingServiceJwtInteractor;
        _logger = logger;
    }

    public async Task<ServiceLayerResponse<CombinedAuthorizeResponse>> GetNewAuthorization(
        LicenseServerAuthorizationRequest request,
        CancellationToken cancellationToken
    )
    {
        var serverResponse =
            await Get<Dictionary<ulong, LicensingServiceResponse<LicenseServerAuthorizationResponse>>,
                LicenseServerAuthorizationRequest>("License/Authorize", request, cancellationToken);

        // Any top-level information message counts as failure even when Data is present; each one
        // becomes an Error carrying the service's description.
        if (serverResponse.Data == null || serverResponse.Information.Any())
        {
            _logger.LogError(
                "License Service returned an error when attempting to get new license authorization. {serverResponse}",
                serverResponse.Information
            );

            return new ServiceLayerResponse<CombinedAuthorizeResponse>()
                .AddInfo(serverResponse.Information.Select(i => new Error() { Description = i.Description }));
        }

        // The reply is keyed by numeric site id, so the first site's string id is parsed to match:
        // SiteId "1024" looks up key 1024. An empty Sites list, a non-numeric id or a key absent
        // from the reply throws.
        var data = serverResponse.Data[
            ulong.Parse(request.Sites.First().SiteId)
        ];

        // Only Validation-typed messages end the call here; messages of other types fall through
        // to token decoding.
        if (data.Information.Any(i => i.Type == InformationType.Validation))
        {
            var response = new ServiceLayerResponse<CombinedAuthorizeResponse>();
            response.Information.AddRange(data.Information.Select(i => new ValidationError() { Description = i.Description }));
            return response;
        }

        var authorization = _licensingServiceJwtInteractor.GetDecodedAuthorizeResponse(
            data.Data.SignedAuthorization
        );

        // Comparing the id inside the signed payload with the one sent ties the reply to this
        // request, so a validly signed token for another request is refused.
        if (!request.RequestId.Equals(authorization.RequestId))
        {
            return new ServiceLayerResponse<CombinedAuthorizeResponse>()
                .AddInfo<ValidationError>("Response does not match requestId");
        }

        // The raw signed string is returned alongside its decoded form.
        return new ServiceLayerResponse<CombinedAuthorizeResponse>(
            new CombinedAuthorizeResponse()
            {
                Parsed = authorization,
                RawToken = data.Data.SignedAuthorization
            }
        );
    }

    public async Task<ServiceLayerResponse<DetailsResponseDetails>> GetNewDetails(
        LicenseServerDetailsRequest request,
        CancellationToken cancellationToken
    )
    {
        var serverResponse =
            await Get<Dictionary<ulong, LicensingServiceResponse<LicenseServerDetailsResponse>>,
                LicenseServerDetailsRequest>("License/Details", request, cancellationToken);

        if (serverResponse.Data == null || serverResponse.Information.Any())
        {
            _logger.LogError(
                "License Service returned an error when attempting to get new license details. {serverResponse}",
                serverResponse.Information
            );

            return new ServiceLayerResponse<DetailsResponseDetails>()
                .AddInfo(serverResponse.Information.Select(i => new Error() { Description = i.Description }));
        }

        // Site ids are already numeric here, so the first one is the key directly; an empty list
        // or a missing key throws.
        var data = serverResponse.Data[
            request.SiteIds.First()
        ];

        if (data.Information.Any(i => i.Type == InformationType.Validation))
        {
            var response = new ServiceLayerResponse<DetailsResponseDetails>();
            response.Information.AddRange(data.Information.Select(i => new ValidationError() { Description = i.Description }));
            return response;
        }

        var license = _licensingServiceJwtInteractor.GetDecodedDetailsResponse(
            data.Data.SignedDetails
        );

        if (!request.RequestId.Equals(license.RequestId))
        {
            return new ServiceLayerResponse<DetailsResponseDetails>()
                .AddInfo<ValidationError>("Response does not match requestId");
        }

        return new ServiceLayerResponse<DetailsResponseDetails>(license);
    }

    public async Task<ServiceLayerResponse> NotifySupportWasRequested(
        LicenseServerSupportUserRequest request,
        CancellationToken cancellationToken
    )
    {
        var serverResponse = await Get<
            SupportRequestResponse,
            LicenseServerSupportUserRequest
        >("SupportUser/NotifyEnabled/", request, cancellationToken);

        // Data is not examined for this call: success means the reply carried no information
        // messages.
        if (serverResponse.Information.Any())
        {
            _logger.LogError(
                "License Service returned an error when attempting to activate support user. {serverResponse}",
                serverResponse.Information
            );

            // A generic Failure comes first, then the first server message's description; any
            // further messages only reach the log.
            return new ServiceLayerResponse()
                .AddInfo<Failure>("Failed to contact the license server")
                .AddInfo<Failure>(serverResponse.Information.First().Description);
        }

        return new ServiceLayerResponse().AddInfo<Success>("Successfully notified the license server");
    }

    /// <summary>
    /// Sends the model as a JSON POST body to the api/v1.0 path on the chosen host and reads the
    /// JSON reply into the envelope wrapping TResponse.
    /// </summary>
    private async Task<LicensingServiceResponse<TResponse>> Get<TResponse, TModel>(
        string url,
        TModel request,
        CancellationToken cancellationToken
    )
    {
        var baseUrl = GetLicensingServiceDomain();

        var response = await $"https://{baseUrl}/api/v1.0/{url}"
            .PostJsonAsync(
                request,
                cancellationToken: cancellationToken
            );

        return await response.GetJsonAsync<LicensingServiceResponse<TResponse>>();
    }

    /// <summary>
    /// The flag is read on every request, so changing it takes effect on the next call.
    /// </summary>
    private string GetLicensingServiceDomain()
    {
        var isSandbox = _featureFlags.IsFlagSet(
            Flags.USE_SANDBOX_LICENSING_SERVER
        );

        var domain = isSandbox ? "license.obverel.net" : "license.obverel.com";

        return domain;
    }
}
