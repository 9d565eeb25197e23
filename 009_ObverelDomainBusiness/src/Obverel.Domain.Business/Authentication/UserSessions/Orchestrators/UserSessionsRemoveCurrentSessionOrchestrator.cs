/*
 * Signs the current user out. It looks up the current session, removes its session id from
 * logged-in tracking when one is present, and then clears the JWT cookie.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authentication.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Web.Interfaces;

namespace Obverel.Domain.Business.Authentication.UserSessions.Orchestrators
{
    public class UserSessionsRemoveCurrentSessionOrchestrator : IUserSessionsRemoveCurrentSessionOrchestrator
    {
        private readonly IUserSessionsGetCurrentOrchestrator _userSessionsGetCurrentOrchestrator;
        private readonly IUserSessionInteractor _userSessionInteractor;
        private readonly ICookieInteractor _cookieInteractor;
        private readonly IJwtInteractor _jwtInteractor;

        public UserSessionsRemoveCurrentSessionOrchestrator(
            IUserSessionsGetCurrentOrchestrator userSessionsGetCurrentOrchestrator,
            IUserSessionInteractor userSessionInteractor,
            ICookieInteractor cookieInteractor,
            IJwtInteractor jwtInteractor
        )
        {
            _userSessionsGetCurrentOrchestrator = userSessionsGetCurrentOrchestrator;
            _userSessionInteractor = userSessionInteractor;
            _cookieInteractor = cookieInteractor;
            _jwtInteractor = jwtInteractor;
        }

        public async Task Remove()
        {
            var currentSessionInfo = await _userSessionsGetCurrentOrchestrator.Get();

            // Only the id is checked, not IsValid, so a session that is invalid but still has an
            // id is removed from tracking too.
            if (!string.IsNullOrEmpty(currentSessionInfo.SessionId))
            {
                await _userSessionInteractor.RemoveSessionFromLoggedInTracking(currentSessionInfo.SessionId);
            }

            // Runs on every call, even when no session id was found.
            ClearJwt();
        }

        private void ClearJwt()
        {
            // Writes an empty value under the same cookie name and path "/" that refresh uses,
            // with no expiry date.
            _cookieInteractor.Set(_jwtInteractor.GetCookieName(), "", null, "/", true);
        }
    }
}
