/*
 * Signs a user in against Active Directory in two steps. TryAuthenticateAgainstAD first refuses
 * when AD sign-in is disabled in the login parameters. AuthenticateUserViaActiveDirectoryAsync
 * then requires a domain and a user name and asks IActiveDirectoryInteractor to verify the
 * password. Any status other than Valid becomes a failure whose message is the status name.
 */
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Business.Authentication.Interfaces;

namespace Obverel.Domain.Business.Authentication.Interactors
{
    /// <summary>
    /// Signs a user in by checking their password against the chosen Active Directory connection.
    /// </summary>
    public class AdAuthenticationInteractor : IAdAuthenticationInteractor
    {
        private readonly IActiveDirectoryInteractor _activeDirectoryInteractor;

        public AdAuthenticationInteractor(IActiveDirectoryInteractor activeDirectoryInteractor)
        {
            _activeDirectoryInteractor = activeDirectoryInteractor;
        }

        public async Task<LoginResult> TryAuthenticateAgainstAD(ApplicationParametersRelatedToLogin parametersRelatedToLogin, LoginCredentials loginCredentials)
        {
            // The disabled check comes first, so the directory is never contacted when AD sign-in
            // is off.
            if (!parametersRelatedToLogin.IsActiveDirectoryEnabled)
            {
                return LoginResult.Failure(loginCredentials.UserId, "Active Directory sign-in is not enabled");
            }

            return await AuthenticateUserViaActiveDirectoryAsync(parametersRelatedToLogin, loginCredentials);
        }

        /// <summary>
        /// This method is public and does not check IsActiveDirectoryEnabled, so calling it
        /// directly skips that gate.
        /// </summary>
        public async Task<LoginResult> AuthenticateUserViaActiveDirectoryAsync(ApplicationParametersRelatedToLogin parametersRelatedToLogin, LoginCredentials loginCredentials)
        {
            // The pattern both rejects a null DomainId and unwraps it into domainId. A blank or
            // whitespace user name is also refused here, before any directory call.
            if (loginCredentials.DomainId is not { } domainId || string.IsNullOrWhiteSpace(loginCredentials.UserId))
            {
                return LoginResult.Failure(loginCredentials.UserId, "A domain and user name are required");
            }

            var status = await _activeDirectoryInteractor.VerifyUserPasswordAsync(domainId, loginCredentials.UserId, loginCredentials.Password);
            // Only UserPasswordStatus.Valid succeeds. The user id returned is the one typed, not
            // one read from the directory.
            return status == UserPasswordStatus.Valid
                ? LoginResult.Success(loginCredentials.UserId)
                : LoginResult.Failure(loginCredentials.UserId, status.ToString());
        }
    }
}
