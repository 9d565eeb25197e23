/*
 * Reads and saves a user's UI preferences through the repository and wraps each result in a
 * service response. Neither method rethrows: any exception is logged through LogAdapter and turned
 * into an Error entry with a generic message. Callers must therefore check the returned response
 * for errors rather than catch exceptions. Get looks the preferences up by the user's Iid, while
 * Save stores them under the initiating user's Id.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using SecurityDriven.Inferno;
using System;
using System.Threading.Tasks;
using System.Transactions;

namespace Obverel.Domain.Business.Users
{
    public class UserUiPreferencesInteractor : IUserUiPreferencesInteractor
    {
        private readonly ILogger<Passwords.Mfa.MfaInteractor> _logger;
        private readonly IUserUiPreferencesRepository _userUiPreferencesRepository;

        public UserUiPreferencesInteractor(ILogger<Passwords.Mfa.MfaInteractor> logger, IUserUiPreferencesRepository userUiPreferences)
        {
            _logger = logger;
            _userUiPreferencesRepository = userUiPreferences;
        }
        /// <summary>
        /// The trace message is written before the repository call, so it also appears when the
        /// lookup then fails.
        /// </summary>
        public async Task<ServiceLayerResponse<UiPreferencesView>> Get(IUserIds user)
        {
            var response = new ServiceLayerResponse<UiPreferencesView>();
            try
            {
                _logger.LogTrace("UI Preferences retrieved for User Number {UserIid}", user.Iid);
                // Whatever the repository returns, including null, becomes the response data
                // unchanged.
                return response.SetData(await _userUiPreferencesRepository.Get(user.Iid));
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, ex);
                return response.AddInfo<Error>("Something went wrong attempting to retrieve UI Preferences");
            }
        }

        /// <summary>
        /// On success the response carries no data and no info entries, and that empty response is
        /// what signals a completed save.
        /// </summary>
        public async Task<ServiceLayerResponse> Save(UiPreferences preferences, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();
            try
            {
                _logger.LogTrace("Saving user preferences for user {UserId} {UiPreferences}", initiatingUser.Id, preferences.Preferences);
                // The preferences are keyed by the initiating user's Id, not by anything read from
                // the preferences object.
                await _userUiPreferencesRepository.Save(preferences, initiatingUser.Id);
                return response;
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, ex);
                return response.AddInfo<Error>("Something went wrong attempting to save UI Preferences");
            }
        }
    }
}
