/*
 * Authenticates each request from an API key in the X-Api-Key header. The key is validated
 * asynchronously, and a ticket is built whose UserId is taken from the validation result and whose
 * SessionId is the raw header value. The user's API access is then rechecked. An empty header, an
 * invalid key or denied access yields NoResult, and exceptions become a Fail result.
 */
#nullable enable

using Obverel.ApiV2.Core.Authentication.Interfaces;
using Obverel.ApiV2.Core.Authentication.Factories;
using Obverel.Domain.Business.Authorization.Interfaces;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.Encodings.Web;

namespace Obverel.ApiV2.Core.Authentication
{
  public class TokenAuthenticationHandler : AuthenticationHandler<TokenAuthenticationOptions>
  {
    private readonly IAPIUserAuthorizationInteractor _userAuthorization;
    private readonly IApiTokenHandler _apiTokenHandler;

    public TokenAuthenticationHandler(
      IOptionsMonitor<TokenAuthenticationOptions> options,
      ILoggerFactory logger,
      UrlEncoder encoder,
      IAPIUserAuthorizationInteractor userAuthorization,
      IApiTokenHandler apiTokenHandler)
      : base(options, logger, encoder)
    {
      _userAuthorization = userAuthorization;
      _apiTokenHandler = apiTokenHandler;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
      // Reads the custom header rather than Authorization, and the whole header value is treated
      // as the key with no prefix removed.
      var header = Context.Request.Headers[TokenAuthenticationOptions.HeaderName];
      return TryAuthenticate(header);
    }

    private async Task<AuthenticateResult> TryAuthenticate(string? header)
    {
      try
      {
        return await GetAuthenticationResult(header);
      }
      catch (Exception e)
      {
        return AuthenticateResult.Fail(e);
      }
    }

    private async Task<AuthenticateResult> GetAuthenticationResult(string? header)
    {
      if (string.IsNullOrEmpty(header))
        return AuthenticateResult.NoResult();

      // The entire header value is passed for validation unchanged.
      var validateTokenResult = await _apiTokenHandler.Validate(header);

      if (validateTokenResult.IsValid)
      {
        // The three-argument overload puts the returned token value in the UserId claim and the
        // header itself in the SessionId claim.
        var identity = UserIdentityFactory.CreateIdentity(validateTokenResult.Token, header, Scheme);
        var ticket = TicketFactory.CreateTicket(identity, Scheme);
          // The access check repeats on each request, so an API key stops working as soon as the
          // API is disabled or the user loses permission or active status.
          var validationResponse = _userAuthorization.ValidateUserApiAccess(ticket.Principal.GetCurrentUserId());
          if (validationResponse.IsSuccess)
          {
              return AuthenticateResult.Success(ticket);
          }

          return AuthenticateResult.NoResult();
      }

      return AuthenticateResult.NoResult();

    }
  }
}
