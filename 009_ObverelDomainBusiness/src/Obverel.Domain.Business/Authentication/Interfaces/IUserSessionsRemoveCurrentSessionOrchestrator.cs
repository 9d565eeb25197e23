/*
 * Declares removal of the current session, taking no arguments and returning no value.
 */
namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IUserSessionsRemoveCurrentSessionOrchestrator {
    Task Remove();
}
