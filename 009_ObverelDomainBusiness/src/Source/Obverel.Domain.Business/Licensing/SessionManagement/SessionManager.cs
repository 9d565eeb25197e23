/*
 * Closes user sessions, either all sessions of one user or every session in the system, and clears
 * the matching sticky MFA records in the same call. Closing another user's sessions, or
 * everyone's, requires the SessionManagement_Maintain_All claim. A user closing their own sessions
 * needs no claim. On success a response with no info added is returned; failures are logged and
 * returned as a generic Error.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Licensing
{
    public class SessionManager : ISessionManager
    {
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IUserSessionRepository _userSessionRepository;
        private readonly ILogger<SessionManager> _logger;

        public SessionManager(
            IUserSessionRepository userSessionRepository,
            IClaimsAuthorizer claimsAuthorizer,
            ILogger<SessionManager> logger)
        {
            _userSessionRepository = userSessionRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _logger = logger;
        }

        public async Task<ServiceLayerResponse> RemoveAllForUser(string userId, IUserIds initiatingUser)
        {
            try
            {
                // A user ID equal to the initiator's own skips the claim check, so any user may
                // sign themselves out everywhere; the comparison is ordinal and case-sensitive.
                var removingSelf = userId == initiatingUser.Id;
                if (!removingSelf)
                {
                    var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.SessionManagement_Maintain_All, initiatingUser);
                    if (!isAuthorized)
                    {
                        return new ServiceLayerResponse()
                            .AddInfo<Unauthorized>("User is not authorized to close another user's sessions");
                    }
                }

                // Sessions are removed before sticky MFA; if the first call throws, the second
                // does not run and the catch block returns the error.
                await _userSessionRepository.RemoveUserSessions(userId);
                await _userSessionRepository.RemoveUserStickyMfa(userId);

                return new ServiceLayerResponse();
            }
            catch (Exception ex)
            {
                // The user IDs go to the log as structured arguments, while the returned message
                // stays generic.
                _logger.ErrorFormat("A problem occurred while trying to close sessions for user ({userId}) by initiating user ({initiatingUserId})", ex, userId, initiatingUser.Id);
                return new ServiceLayerResponse()
                    .AddInfo<Error>("A problem occurred while trying to close sessions for user.");
            }
        }

        public async Task<ServiceLayerResponse> RemoveAll(IUserIds initiatingUser)
        {
            try
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.SessionManagement_Maintain_All, initiatingUser);
                if (!isAuthorized)
                {
                    return new ServiceLayerResponse()
                        .AddInfo<Unauthorized>("User is not authorized to close all user's sessions");
                }

                // Same order as the single-user case: all sessions first, then all sticky MFA
                // records, with no self-service exemption here.
                await _userSessionRepository.RemoveAllSessions();
                await _userSessionRepository.RemoveAllStickyMfa();

                return new ServiceLayerResponse();
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("A problem occurred while trying to close all sessions by initiating user ({initiatingUserId})", ex, initiatingUser.Id);
                return new ServiceLayerResponse()
                        .AddInfo<Error>("A problem occurred while trying to close all user's sessions.");
            }
        }
    }
}
