/*
 * Authenticates each request from a token in the Authorization header. It strips the scheme-name
 * prefix, validates the token with the configured key, builds a ticket from the token's user and
 * session, and then rechecks that user's API access. A missing, foreign or invalid header, or a
 * user who fails the access check, yields NoResult, which leaves the request unauthenticated
 * without marking the scheme as failed. Only exceptions turn into a Fail result.
 */
#nullable enable

using Obverel.ApiV2.Core.Authentication.Interfaces;
using Obverel.ApiV2.Core.Authentication.Factories;
using Obverel.Domain.Business.Authorization.Interfaces;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.Encodings.Web;
using Microsoft.Net.Http.Headers;

namespace Obverel.ApiV2.Core.Authentication
{
  public class JwtAuthenticationHandler : AuthenticationHandler<JwtAuthenticationOptions>
  {
    private readonly ITokenService _tokenService;
    private readonly IAPIUserAuthorizationInteractor _userAuthorization;

    public JwtAuthenticationHandler(ITokenService tokenService,
      IOptionsMonitor<JwtAuthenticationOptions> options,
      ILoggerFactory logger,
      UrlEncoder encoder,
      IAPIUserAuthorizationInteractor userAuthorization)
      : base(options, logger, encoder)
    {
      _tokenService = tokenService;
      _userAuthorization = userAuthorization;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
      var header = Context.Request.Headers[HeaderNames.Authorization];
      return Task.FromResult(TryAuthenticate(header));
    }

    private AuthenticateResult TryAuthenticate(string? header)
    {
      try
      {
        return GetAuthenticationResult(header);
      }
      catch (Exception e)
      {
        // Any exception from validation, identity building or the access check becomes a failed
        // authentication result instead of an unhandled error.
        return AuthenticateResult.Fail(e);
      }
    }

    private AuthenticateResult GetAuthenticationResult(string? header)
    {
      if (string.IsNullOrEmpty(header))
        return AuthenticateResult.NoResult();

      // The comparison ignores case and does not require a following space. A header for another
      // scheme yields NoResult, so other handlers can still run.
      if (!header.StartsWith(Scheme.Name, StringComparison.OrdinalIgnoreCase))
        return AuthenticateResult.NoResult();

      // With a scheme named Bearer, the header "Bearer  abc.def " becomes "  abc.def " after
      // Substring(6), and Trim then gives "abc.def".
      var token = header.Substring(Scheme.Name.Length).Trim();

      if (string.IsNullOrEmpty(token))
        return AuthenticateResult.NoResult();

      // The token is validated against the Key from the handler's options.
      var validateTokenResult = _tokenService.ValidateToken(token, Options.Key);

      if (validateTokenResult.IsValid)
      {
        var identity = UserIdentityFactory.CreateIdentity(validateTokenResult.Token, Scheme);
        var ticket = TicketFactory.CreateTicket(identity, Scheme);
          // A valid token is rechecked against current API and user state on every request. A
          // denial gives NoResult rather than Fail.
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
