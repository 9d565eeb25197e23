/*
 * Each notification fixes a subject and body and hands them to Queue. Queue adds the message to
 * the outgoing e-mail queue under the user's id and address. A user without an e-mail address is
 * skipped with a completed task, so every method can be awaited without checking the address
 * first.
 */
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Authentication.Passwords;

/// <summary>
/// Tells a user by e-mail about changes to, and reset requests for, their password: the message is put in
/// the outgoing e-mail queue that the outgoing mail service sends.
/// </summary>
public class PasswordNotification : IPasswordNotification
{
    private readonly IOutgoingEmailQueueRepository _outgoingEmailQueueRepository;

    public PasswordNotification(IOutgoingEmailQueueRepository outgoingEmailQueueRepository)
    {
        _outgoingEmailQueueRepository = outgoingEmailQueueRepository;
    }

    /// <summary>
    /// passwordChangeSource is written into the body by its enum name.
    /// </summary>
    public Task SendEmailForChangedPasswordAsync(User user, PasswordChangeSource passwordChangeSource) =>
        Queue(user, "Your password was changed", $"The password of your account {user.Id} was changed ({passwordChangeSource}).");

    /// <summary>
    /// The reset token itself is embedded in the message body.
    /// </summary>
    public Task SendEmailForResetPasswordTokenAsync(User user, ViewUserResetToken resetToken) =>
        Queue(user, "Password reset", $"Use this code to reset the password of your account {user.Id}: {resetToken.Token}");

    public Task SendEmailForAdUserTriedToResetPassword(User user) =>
        Queue(user, "Password reset", $"Your account {user.Id} signs in through Active Directory: its password is reset there, not here.");

    public Task SendEmailForObverelUserUnableToResetPassword(User user) =>
        Queue(user, "Password reset", $"The password of your account {user.Id} could not be reset. Please contact your administrator.");

    /// <summary>
    /// Unlike the other messages, this body does not name the account.
    /// </summary>
    public Task SendEmailForGenericUnableToResetPassword(User user) =>
        Queue(user, "Password reset", "The password could not be reset. Please contact your administrator.");

    /// <summary>
    /// A null, empty or whitespace address counts as missing, and nothing is queued.
    /// </summary>
    private Task Queue(User user, string subject, string message) =>
        string.IsNullOrWhiteSpace(user.Email)
            ? Task.CompletedTask
            : _outgoingEmailQueueRepository.AddQueueNotification(user.Id, user.Email, subject, message);
}
