/*
 * Declares two Active Directory login paths, each taking login-related application parameters and
 * the credentials and producing a login result.
 */
namespace Obverel.Domain.Business.Authentication.Interfaces;
public interface IAdAuthenticationInteractor {
    Task<LoginResult> TryAuthenticateAgainstAD(
        ApplicationParametersRelatedToLogin parametersRelatedToLogin, LoginCredentials loginCredentials);

    Task<LoginResult> AuthenticateUserViaActiveDirectoryAsync(
        ApplicationParametersRelatedToLogin parametersRelatedToLogin, LoginCredentials loginCredentials);
}
