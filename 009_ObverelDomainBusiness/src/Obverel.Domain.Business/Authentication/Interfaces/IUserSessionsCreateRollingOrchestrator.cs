/*
 * Declares creation of an authenticated session from a user id alone, with no expiration supplied
 * by the caller.
 */
using Obverel.Domain.Business.Authentication.Models;

namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IUserSessionsCreateRollingOrchestrator {
    Task<UserAuthenticatedSession> Create(string userId);
}
