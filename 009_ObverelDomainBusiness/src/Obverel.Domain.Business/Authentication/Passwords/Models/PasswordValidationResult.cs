/*
 * Each member names one reason a password was rejected, ranging from length and character mix to
 * mismatch, reuse or a missing required value.
 */
namespace Obverel.Domain.Business.Authentication.Passwords.Models;

public enum PasswordValidationResult {
    PasswordTooShort,
    PasswordRequiresMixedCase,
    PasswordRequiresAlphaNumeric,
    PasswordSameAsPreviousPassword,
    CurrentPasswordInvalid,
    PasswordsDoNotMatch,
    DomainRequired,
    Required,
    NoLowerAlpha,
    NoUpperAlpha,
    NoNumber
}
