using Obverel.Domain.Business.Authentication.Passwords.Models;

namespace Obverel.Domain.Business.Authentication.Passwords.Interfaces;

public interface IChangePasswordProcess {
    Task<bool> IsResetTokenValidAsync(Guid resetToken);

    Task SendResetTokenForUserAsync(
        string userId, ResetTokenContext context = ResetTokenContext.ForgotPassword);

    /// <summary>
    /// This is the public method generally called from the SSP.
    /// Try to save the password provided for the reset token.
    /// Return an indicator that shows whether this operation was successful or not (and why not)
    /// </summary>
    Task<PasswordSaveResult> TrySavePasswordForResetToken(
        Guid? resetToken, string newPassword, string retypePassword);

    /// <summary>
    /// Given a UserId and the set of values provided for a password reset,
    /// return an appropriate PasswordSaveResult that indicates whether it was successful
    /// or not, and why not.
    /// </summary>
    Task<PasswordSaveResult> ChangeUserPassword(
        ChangePasswordModel passwordModel);

    /// <summary>
    /// Returns a boolean that indicates whether the user is allowed to
    /// change their password. Currently, this would be false
    /// if the user authenticates their pattern with Active Directory
    /// </summary>
    Task<bool> CanUserChangePassword(string userId);

    Task<bool> CanUserChangePasswordForOthers(string byUserId, string forUserId);

    /// <summary>
    /// Returns a boolean that indicates whether the user is allowed to
    /// reset their password. Currently, this would be false
    /// if the user authenticates their pattern with Active Directory
    /// </summary>
    Task<bool> CanUserResetPassword(string userId);
}
