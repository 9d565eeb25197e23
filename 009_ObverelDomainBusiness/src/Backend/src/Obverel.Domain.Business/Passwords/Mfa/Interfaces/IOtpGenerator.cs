/*
 * Plain result types: a new one-time code with its expiry, and a stored TOTP key with its id.
 */
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Passwords.Mfa.Interfaces;

public class NewOtpResponse
{
    public DateTimeOffset Expiration { get; set; }
    public string Otp { get; set; }
}


public class NewTotpKeyResponse
{
    public Guid KeyId { get; set; }
    public string Key { get; set; }
}
