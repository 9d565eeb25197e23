/*
 * Wraps another change-password process with tracing. Each call hands selected arguments to
 * TraceArguments, then runs the wrapped call through the inherited TraceAsync or
 * TraceWithResultAsync helper, tagged with the method name. The base is given the PasswordPolicy
 * event id and the wrapped object's runtime type name, so traces name the concrete implementation.
 * The tracing helpers receive ids, flags, the context and the reset token, but never a password or
 * the password fields of the model.
 */
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Authentication.Passwords.Models;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Authentication.Passwords.LoggingWrappers
{
    public class TracingChangePasswordProcess : TracingHelpers, IChangePasswordProcess
    {
        private readonly IChangePasswordProcess _changePasswordProcess;

        public TracingChangePasswordProcess(ITracingInteractor tracingInteractor
            , IChangePasswordProcess changePasswordProcess)
            : base(tracingInteractor, Globals.TraceEventID.PasswordPolicy, changePasswordProcess.GetType().Name)
        {
            _changePasswordProcess = changePasswordProcess;
        }

        public Task<bool> IsResetTokenValidAsync(Guid resetToken)
        {
            TraceArguments(resetToken);
            return TraceWithResultAsync(
                () => _changePasswordProcess.IsResetTokenValidAsync(resetToken),
                nameof(IsResetTokenValidAsync));
        }

        public async Task SendResetTokenForUserAsync(string userId, ResetTokenContext context = ResetTokenContext.ForgotPassword)
        {
            TraceArguments(userId, context);
            await TraceAsync(
                () => _changePasswordProcess.SendResetTokenForUserAsync(userId, context),
                nameof(SendResetTokenForUserAsync));
        }

        public Task<PasswordSaveResult> TrySavePasswordForResetToken(Guid? resetToken, string newPassword, string retypePassword)
        {
            // Only the reset token is passed for tracing; both password strings are left out.
            TraceArguments(resetToken);
            return TraceWithResultAsync(
                () => _changePasswordProcess.TrySavePasswordForResetToken(resetToken, newPassword, retypePassword),
                nameof(TrySavePasswordForResetToken));
        }

        public Task<PasswordSaveResult> ChangeUserPassword(ChangePasswordModel passwordModel)
        {
            // Only ids and the self-change flag are traced, never CurrentPassword, NewPassword or
            // RepeatedPassword.
            TraceArguments(passwordModel.ForUserId, passwordModel.ByUserId, passwordModel.IsUserChangingOwnPassword);
            return TraceWithResultAsync(
                () => _changePasswordProcess.ChangeUserPassword(passwordModel),
                nameof(ChangeUserPassword));
        }

        public Task<bool> CanUserChangePassword(string userId)
        {
            TraceArguments(userId);
            return TraceWithResultAsync(
                () => _changePasswordProcess.CanUserChangePassword(userId),
                nameof(CanUserChangePassword));
        }

        public Task<bool> CanUserChangePasswordForOthers(string byUserId, string forUserId)
        {
            // Traced as forUserId then byUserId, the reverse of the parameter order.
            TraceArguments(forUserId, byUserId);
            return TraceWithResultAsync(
                () => _changePasswordProcess.CanUserChangePasswordForOthers(byUserId, forUserId),
                nameof(CanUserChangePasswordForOthers));
        }

        public Task<bool> CanUserResetPassword(string userId)
        {
            TraceArguments(userId);
            return TraceWithResultAsync(
                () => _changePasswordProcess.CanUserResetPassword(userId),
                nameof(CanUserResetPassword));
        }
    }
}
