/*
 * Declares a parameterless getter that returns the session signing key as a string.
 */
namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface ISessionSigningKeyGetInteractor {
    string Get();
}
