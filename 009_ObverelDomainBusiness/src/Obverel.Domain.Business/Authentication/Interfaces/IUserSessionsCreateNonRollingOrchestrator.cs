/*
 * Declares creation of an authenticated session for a user that expires at a fixed UTC time
 * supplied by the caller.
 */
using Obverel.Domain.Business.Authentication.Models;

namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IUserSessionsCreateNonRollingOrchestrator {
    Task<UserAuthenticatedSession> Create(string userId, DateTime expirationDateUtc);
}
