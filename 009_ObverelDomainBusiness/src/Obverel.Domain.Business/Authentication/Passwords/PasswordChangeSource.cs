/*
 * Each member marks who changed a password, and its Description attribute holds the message text
 * for that case. All three messages warn that an unrequested change may mean someone is trying to
 * access the account, and they tell the user to contact their administrator.
 */
using System.ComponentModel;

namespace Obverel.Domain.Business.Authentication.Passwords;

public enum PasswordChangeSource {
    /// <summary>
    /// Two CRLF pairs leave a blank line between the notice and the warning.
    /// </summary>
    [Description("Your password has been updated by an Administrator.\r\n\r\n"
        + "If you did not request this change, it's possible that someone is trying to "
        + "gain access to your account, and you should contact your administrator "
        + "immediately.")]
    Admin,

    [Description("Your password has been updated.\r\n\r\n" +
        "If you did not request this change, it's possible that someone is trying to "
        + "gain access to your account, and you should contact your administrator "
        + "immediately.")]
    User,

    /// <summary>
    /// Here the CRLF pairs are concatenated as a separate literal, which gives the same layout as
    /// the other two members.
    /// </summary>
    [Description("Your password has been updated via the forgot password link." +
        "\r\n\r\n"
        + "If you did not request this change, it's possible that someone is trying to "
        + "gain access to your account, and you should contact your administrator "
        + "immediately.")]
    ForgotPassword
}
