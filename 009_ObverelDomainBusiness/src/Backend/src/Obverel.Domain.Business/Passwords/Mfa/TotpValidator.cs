/*
 * Thin wrapper that checks an integer TOTP code against raw key bytes using Inferno's TOTP
 * validation.
 */
using Obverel.Domain.Business.Passwords.Mfa.Interfaces;
using SecurityDriven.Inferno.Otp;

namespace Obverel.Domain.Business.Passwords.Mfa;

public class TotpValidator : ITotpValidator
{
    public bool ValidateTotpCode(byte[] key, int code)
    {
        return TOTP.ValidateTOTP(key, code);
    }
}
