/*
 * Wraps a password manager with tracing. Each method passes the user number or user id to
 * TraceArguments, then runs the wrapped call through TraceWithResultAsync, or through TraceAsync
 * for the save methods that return no value. The base records the PasswordPolicy event id and the
 * wrapped manager's runtime type name. Raw passwords and the initiating user id are forwarded to
 * the wrapped manager but never to the tracing helpers.
 */
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Authentication.Passwords.LoggingWrappers
{
    public class TracingPasswordManager : TracingHelpers, IPasswordManager
    {
        private readonly IPasswordManager _passwordManager;

        public TracingPasswordManager(ITracingInteractor tracingInteractor, IPasswordManager passwordManager)
            : base(tracingInteractor, Globals.TraceEventID.PasswordPolicy, passwordManager.GetType().Name)
        {
            _passwordManager = passwordManager;
        }

        public Task<bool> ValidatePassword(int userNbr, string rawPassword)
        {
            TraceArguments(userNbr);
            return TraceWithResultAsync(
                () => _passwordManager.ValidatePassword(userNbr, rawPassword),
                nameof(ValidatePassword));
        }

        public Task<bool> IsPasswordReUsed(int userNbr, string rawPassword)
        {
            TraceArguments(userNbr);
            return TraceWithResultAsync(
                () => _passwordManager.IsPasswordReUsed(userNbr, rawPassword),
                nameof(IsPasswordReUsed));
        }

        public Task SavePassword(int userNbr, string rawPassword, string initiatingUserId)
        {
            TraceArguments(userNbr);
            // The helper's task is returned without being awaited here, so the caller awaits it.
            return TraceAsync(
                () => _passwordManager.SavePassword(userNbr, rawPassword, initiatingUserId),
                nameof(SavePassword));
        }

        public Task SavePassword(string userId, string rawPassword, string initiatingUserId)
        {
            TraceArguments(userId);
            return TraceAsync(
                () => _passwordManager.SavePassword(userId, rawPassword, initiatingUserId),
                nameof(SavePassword));
        }

        public Task<PasswordExpirationStatus> GetPasswordStatus(string userId)
        {
            TraceArguments(userId);
            return TraceWithResultAsync(
                () => _passwordManager.GetPasswordStatus(userId),
                nameof(GetPasswordStatus));
        }

        public Task<int> GetUserPasswordAgeInDays(string userId)
        {
            TraceArguments(userId);
            return TraceWithResultAsync(
                () => _passwordManager.GetUserPasswordAgeInDays(userId),
                nameof(GetUserPasswordAgeInDays));
        }
    }
}
