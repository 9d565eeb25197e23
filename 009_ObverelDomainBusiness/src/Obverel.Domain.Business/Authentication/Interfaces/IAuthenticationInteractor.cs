/*
 * Declares login support: reading login parameters, screening input for malicious content,
 * checking a username and password, and checking whether a user can use Active Directory.
 */
namespace Obverel.Domain.Business.Authentication.Interfaces;

public interface IAuthenticationInteractor {
    ApplicationParametersRelatedToLogin GetLoginParameterValues();
    bool DoesInputContainAnyMaliciousContent(string input);
    Task<bool> AuthenticateUser(string username, string password);

    Task<bool> CanUserAuthenticateWithActiveDirectory(string userId);
}
