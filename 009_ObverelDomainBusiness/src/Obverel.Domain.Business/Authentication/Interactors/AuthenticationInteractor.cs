/*
 * Answers sign-in questions from stored users and application parameters. GetLoginParameterValues
 * gathers the login-related parameters into one ApplicationParametersRelatedToLogin.
 * AuthenticateUser screens the input, loads the user by id and checks the password through
 * IPasswordManager by user number. CanUserAuthenticateWithActiveDirectory needs AD to be enabled
 * and the user's authentication type to be Ad.
 */
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Authentication.Interactors
{
    /// <summary>
    /// Checks a user name and password against the user's stored password (used by the API's sign-in).
    /// </summary>
    public class AuthenticationInteractor : IAuthenticationInteractor
    {
        /// <summary>
        /// Only '&lt;' and '&gt;' count as markup; no other characters are checked.
        /// </summary>
        private static readonly char[] _markupCharacters = { '<', '>' };

        private readonly IUserRepository _userRepository;
        private readonly IPasswordManager _passwordManager;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;

        public AuthenticationInteractor(IUserRepository userRepository, IPasswordManager passwordManager,
            IApplicationParameterInteractor applicationParameterInteractor)
        {
            _userRepository = userRepository;
            _passwordManager = passwordManager;
            _applicationParameterInteractor = applicationParameterInteractor;
        }

        /// <summary>
        /// Each property reads one parameter through the ...OrDefault readers, so a missing
        /// parameter still yields a value.
        /// </summary>
        public ApplicationParametersRelatedToLogin GetLoginParameterValues() => new()
        {
            AuthenticationMode = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.AuthenticationMode),
            IsActiveDirectoryEnabled = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.EnableActiveDirectory),
            IsSingleSignOnEnabled = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.EnableSingleSignOn),
            IsPasswordlessLoginAllowed = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.AplAllowPasswordlessLogin),
            IsPasswordResetAllowed = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.AllowResetPassword)
        };

        /// <summary>
        /// Null or empty input is never flagged. For example, "a&lt;b" returns true and "ab"
        /// returns false.
        /// </summary>
        public bool DoesInputContainAnyMaliciousContent(string input) =>
            !string.IsNullOrEmpty(input) && input.IndexOfAny(_markupCharacters) >= 0;

        public async Task<bool> AuthenticateUser(string username, string password)
        {
            // Only the user name is screened for markup. The password may hold any characters but
            // must be non-empty. A whitespace-only user name is rejected.
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(password) || DoesInputContainAnyMaliciousContent(username))
            {
                return false;
            }

            var user = await _userRepository.GetById(username);
            // The property pattern also rejects a null user, so an unknown, inactive or
            // login-disabled user fails without a password check. Because && short-circuits,
            // ValidatePassword runs only for an eligible user.
            return user is { IsActive: true, CanLogin: true } && await _passwordManager.ValidatePassword(user.UserNumber, password);
        }

        public async Task<bool> CanUserAuthenticateWithActiveDirectory(string userId)
        {
            // The parameter is read on every call rather than taken from GetLoginParameterValues.
            if (!_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.EnableActiveDirectory))
            {
                return false;
            }

            var user = await _userRepository.GetById(userId);
            // AuthenticationType is stored as a number and cast to UserAuthenticationType before
            // comparing. An unknown user gives false.
            return user != null && (UserAuthenticationType)user.AuthenticationType == UserAuthenticationType.Ad;
        }
    }
}
