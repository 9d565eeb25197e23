/*
 * Declares a refresh of the current session that returns a session or null.
 */
using Obverel.Domain.Business.Authentication.Models;

namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IUserSessionsRefreshOrchestrator {
    Task<UserAuthenticatedSession?> Refresh();
}
