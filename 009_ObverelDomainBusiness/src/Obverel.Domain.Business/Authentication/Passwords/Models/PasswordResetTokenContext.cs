namespace Obverel.Domain.Business.Authentication.Passwords;

/// <summary>
/// Determines valid contexts for generating a password reset token. The context
/// is an integer value, which acts as a set of flags. If the token context
/// is set to 'ForgotPassword' (0), then it cannot be used for anything other
/// than forgot password. If it contains 'AdminCreation', then it can be used
/// for admin creation of a user, and it can be used for forgot password,
/// and so on
/// </summary>
public enum ResetTokenContext {
    ForgotPassword = 0b_0000_0000,
    SelfRegistration = 0b_0000_0001,
    AdminCreation = 0b_0000_0010,
    AdminReset = 0b_0000_0100,
}
