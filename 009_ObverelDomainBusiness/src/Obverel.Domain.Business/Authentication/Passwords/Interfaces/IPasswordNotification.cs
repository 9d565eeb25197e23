/*
 * Declares the password-related emails sent to a user: a change confirmation tagged with its
 * source, a reset token, and three messages for reset attempts that cannot proceed.
 */
using Obverel.Domain.Business.Authentication.Passwords;
using User = Obverel.Domain.Models.User.User;

namespace Obverel.Domain.Business.Authentication.Passwords.Interfaces;

public interface IPasswordNotification {
    Task SendEmailForChangedPasswordAsync(User user, PasswordChangeSource passwordChangeSource);

    Task SendEmailForResetPasswordTokenAsync(
        User user, Obverel.Domain.Models.User.ViewUserResetToken resetToken);

    Task SendEmailForAdUserTriedToResetPassword(User user);

    Task SendEmailForObverelUserUnableToResetPassword(User user);

    Task SendEmailForGenericUnableToResetPassword(User user);
}
