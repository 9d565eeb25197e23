/*
 * Declares retrieval of the current authenticated session, and the result may be null.
 */
using Obverel.Domain.Business.Authentication.Models;

namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IUserSessionsGetCurrentOrchestrator {
    Task<UserAuthenticatedSession?> Get();
}
