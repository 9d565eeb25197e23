/*
 * Lists the states a stored password can be in: set, not set, or expired.
 */
namespace Obverel.Domain.Business.Authentication.Passwords;

public enum PasswordExpirationStatus {
    Set,
    NotSet,
    Expired
}
