/*
 * Handles sign-in with the password Obverel stores. It rejects blank credentials, then requires an
 * existing user who is active and allowed to log in. It validates the password by user number,
 * records the outcome in the login history and returns a LoginResult. Every failure carries the
 * same message.
 */
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;

namespace Obverel.Domain.Business.Authentication.Interactors
{
    /// <summary>
    /// Signs a user in with the password Obverel holds for them, and records the attempt in the login history.
    /// </summary>
    public class ClassicAuthenticationInteractor : IClassicAuthenticationInteractor
    {
        /// <summary>
        /// Every failure path uses this single text, so the caller cannot tell from the message
        /// which check failed.
        /// </summary>
        private const string _invalidCredentials = "User name or password is incorrect";

        private readonly IUserRepository _userRepository;
        private readonly IPasswordManager _passwordManager;

        public ClassicAuthenticationInteractor(IUserRepository userRepository, IPasswordManager passwordManager)
        {
            _userRepository = userRepository;
            _passwordManager = passwordManager;
        }

        public async Task<LoginResult> HandleObverelAuth(LoginCredentials loginCredentials)
        {
            // loginCredentials?. lets a null credentials object fail here with a null user id
            // instead of throwing. The short-circuit keeps the Password read from running on null.
            if (string.IsNullOrWhiteSpace(loginCredentials?.UserId) || string.IsNullOrEmpty(loginCredentials.Password))
            {
                return LoginResult.Failure(loginCredentials?.UserId, _invalidCredentials);
            }

            var user = await _userRepository.GetById(loginCredentials.UserId);
            if (user is not { IsActive: true, CanLogin: true })
            {
                return LoginResult.Failure(loginCredentials.UserId, _invalidCredentials);
            }

            var isValid = await _passwordManager.ValidatePassword(user.UserNumber, loginCredentials.Password);
            // History is written only for a found, eligible user, for both right and wrong
            // passwords. The earlier failures leave it untouched.
            await _userRepository.UpdateLoginHistoryForUser(user.Id, isValid);

            // Both outcomes report the stored user.Id rather than the id as typed.
            return isValid ? LoginResult.Success(user.Id) : LoginResult.Failure(user.Id, _invalidCredentials);
        }
    }
}
