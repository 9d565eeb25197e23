/*
 * Exposes two anonymous endpoints. A POST trades a user's credentials for an AuthenticationResult
 * through the authentication interactor and is hidden by the in-development flag filter. A GET
 * "test" route, left out of the Swagger document, reports whether the request already carries a
 * user id. Both have AllowAnonymous, so the Swagger filter attaches no ApiToken requirement to
 * them.
 */
using Obverel.ApiV2.Core.Authentication.Interfaces;
using Obverel.ApiV2.Core.Models.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Obverel.ApiV2.Site.Extensions.Attributes;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Site.Models;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Controllers
{
    [ApiController]
    [Route("[controller]")]
    [SwaggerTag(null)]
    public class AuthenticateController : ControllerBase
    {
        private readonly IAPIAuthenticationInteractor _authenticationInteractor;

        public AuthenticateController(IAPIAuthenticationInteractor authenticationService)
        {
            _authenticationInteractor = authenticationService;
        }

        /// <remarks>This endpoint is only available when the Development feature flag is set.</remarks>
        [HttpPost]
        [AllowAnonymous]
        [BlockWhenNotInDevelopment]
        [SwaggerOperation(summary: "Authenticate as a user", OperationId = "authenticateAsUser")]
        [SwaggerResponse(StatusCodes.Status200OK, "Successful Authentication.", typeof(AuthenticationResult))]
        [SwaggerResponse(StatusCodes.Status401Unauthorized, "Username or password is incorrect.")]
        public async Task<ActionResult<AuthenticationResult>> Login([FromBody] AuthenticationUser user)
        {
            // Any exception from the interactor is answered with 401 rather than 500, so callers
            // see it the same way as rejected credentials.
            try
            {
                var response = await _authenticationInteractor.Authenticate(user);
                // Authorization errors and general failures both map to an empty 401. Only success
                // returns the Data payload.
                if (response.IsAuthorizationError || response.IsFailure)
                {
                    return Unauthorized();
                }
                return Ok(response.Data);
            }
            catch (Exception) { return StatusCode(StatusCodes.Status401Unauthorized); }
        }

        [HttpGet("test")]
        [AllowAnonymous]
        [ApiExplorerSettings(IgnoreApi = true)]
        public ActionResult CheckAuthentication()
        {
            // Because the action allows anonymous calls, the user id alone decides the outcome. A
            // null or empty id gives 401 with IsAuthenticated false and an empty username.
            var currentUser = User.GetCurrentUserId();
            if (string.IsNullOrEmpty(currentUser))
            {
                return new JsonResult(new AuthenticationStatus { IsAuthenticated = false, Username = "" }) { StatusCode = StatusCodes.Status401Unauthorized };
            }
            return new JsonResult(new AuthenticationStatus { IsAuthenticated = true, Username = currentUser }) { StatusCode = StatusCodes.Status200OK };
        }
    }
}
