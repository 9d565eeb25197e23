// Stand-in for SecurityDriven.Inferno (not served): time-based one-time passwords (RFC 6238: HMAC-SHA1,
// 30-second steps, 6 digits); a code of the current step or of the step before or after is accepted.
using System.Security.Cryptography;

namespace SecurityDriven.Inferno.Otp;

public static class TOTP
{
    private const int _stepSeconds = 30;
    private const int _modulo = 1_000_000;

    public static bool ValidateTOTP(byte[] secret, int totp, DateTime? timeUtc = null)
    {
        var step = Step(timeUtc ?? DateTime.UtcNow);
        return Code(secret, step) == totp || Code(secret, step - 1) == totp || Code(secret, step + 1) == totp;
    }

    private static long Step(DateTime timeUtc) => new DateTimeOffset(timeUtc, TimeSpan.Zero).ToUnixTimeSeconds() / _stepSeconds;

    private static int Code(byte[] secret, long step)
    {
        var counter = BitConverter.GetBytes(step);
        if (BitConverter.IsLittleEndian) Array.Reverse(counter);
        var hash = HMACSHA1.HashData(secret, counter);
        var offset = hash[^1] & 0x0F;
        var binary = ((hash[offset] & 0x7F) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
        return binary % _modulo;
    }
}
