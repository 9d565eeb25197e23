/*
 * Declares the classic login path, which turns supplied credentials into a login result.
 */
namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IClassicAuthenticationInteractor {
    Task<LoginResult> HandleObverelAuth(LoginCredentials loginCredentials);
}
