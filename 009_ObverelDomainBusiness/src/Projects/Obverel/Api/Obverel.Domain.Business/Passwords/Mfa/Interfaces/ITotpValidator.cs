/*
 * Declares a synchronous check of an integer TOTP code against raw key bytes.
 */
namespace Obverel.Domain.Business.Passwords.Mfa.Interfaces;

public interface ITotpValidator
{
    bool ValidateTotpCode(byte[] key, int code);
}
