/*
 * Declares session creation for a user that records whether MFA is pending and, if so, which
 * sign-in path started it.
 */
using Obverel.Domain.Business.Authentication.Models;

namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IUserSessionsCreateMfaOrchestrator {
    Task<UserAuthenticatedSession> Create(string userId, WaitingForMfa waitingForMfa);
}
