/*
 * Exchanges a username and password for a signed API token and its expiry time. Credentials are
 * checked first, then the user's API access is validated, and only then is a token created with
 * the shared session signing key and a configured lifetime. Each outcome comes back as a
 * ServiceLayerResponse: token data on success, the validator's information when access is denied,
 * Unauthorized for bad credentials, and Failure for errors during validation or token creation.
 */
using Obverel.ApiV2.Core.Authentication.Interfaces;
using Obverel.ApiV2.Core.Models.Authentication;
using Obverel.Domain.Business;
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.ApiV2.Core.Authentication
{
  public class APIAuthenticationInteractor : IAPIAuthenticationInteractor
  {
    private readonly IAuthenticationInteractor _authenticationService;
    private readonly IApplicationParameterInteractor _applicationParameters;
    private readonly IAPIUserAuthorizationInteractor _userAuthorization;
    private readonly ITokenService _tokenService;
    private readonly SessionSigningKey _sessionSigningKey;
    private readonly ILogger<APIAuthenticationInteractor> _logger;

    public APIAuthenticationInteractor(IAuthenticationInteractor authenticationService,
                                       ITokenService tokenService,
                                       SessionSigningKey sessionSigningKey,
                                       ILogger<APIAuthenticationInteractor> logger,
                                       IApplicationParameterInteractor applicationParameters,
                                       IAPIUserAuthorizationInteractor userAuthorization)
    {
      _authenticationService = authenticationService;
      _tokenService = tokenService;
      _sessionSigningKey = sessionSigningKey;
      _logger = logger;
      _applicationParameters = applicationParameters;
      _userAuthorization = userAuthorization;
    }

    public async Task<ServiceLayerResponse<AuthenticationResult>> Authenticate(AuthenticationUser? authenticationUser)
    {
      ServiceLayerResponse<AuthenticationResult> response;

      // The credential check sits outside the try block, so an exception thrown here reaches the
      // caller instead of becoming a Failure response.
      if (await _authenticationService.AuthenticateUser(authenticationUser.Username, authenticationUser.Password))
      {
        try
        {
          // Correct credentials are not enough. The user must also pass the same access check that
          // the request handlers run: API enabled and installed, licensed permission, and an
          // active account.
          var validationResponse = _userAuthorization.ValidateUserApiAccess(authenticationUser.Username);
          if (validationResponse.IsSuccess)
          {
            // The token lifetime in minutes comes from an application parameter, with 0 passed as
            // the fallback value.
            var timeoutInMinutes = _applicationParameters.GetApplicationParameterValueOrDefaultAsInt32(Globals.ApplicationParameter.iAPIV2TokenTimeoutInMinutes, 0);
            var key = _sessionSigningKey.Key;
            // CreateToken returns a tuple of the token string and a DateTimeOffset expiry. The
            // expiry is converted to a UTC DateTime for the result.
            var tokenData = _tokenService.CreateToken(timeoutInMinutes, authenticationUser.Username, authenticationUser.Password, key);

            response = new ServiceLayerResponse<AuthenticationResult>()
                       .SetData(new AuthenticationResult
                       {
                         Token = tokenData.token,
                         Expiration = tokenData.expirationUTC.UtcDateTime
                       });
          }
          else
          {
            // The validator's information is passed through unchanged, so the caller sees the
            // validator's own Unauthorized or Failure message.
            response = new ServiceLayerResponse<AuthenticationResult>()
              .AddInfo(validationResponse.Information);
          }
        }
        catch (Exception e)
        {
          // The exception details go only to the log, and the caller receives a generic Failure
          // message.
          _logger.LogError(e, "A problem occurred while trying to verify user credentials");

          response = new ServiceLayerResponse<AuthenticationResult>()
            .AddInfo<Failure>("A problem occurred while trying to verify user credentials");
        }
      }
      else
        response = new ServiceLayerResponse<AuthenticationResult>().AddInfo<Unauthorized>("Username or Password is incorrect");

      return response;
    }
  }
}
