/*
 * Holds a user's stored MFA state: status, remaining backup codes, an optional TotpSecret, and the
 * expiration and fingerprint of sticky MFA.
 */
namespace Obverel.Domain.Models.Mfa
{
    public class MfaSettings
    {
        public int UserNbr { get; set; }
        public MfaStatus MfaStatus { get; set; }
        public int BackupCodesRemaining { get; set; }
        public Guid? TotpSecret { get; set; }
        public DateTime StickyMfaExpiration { get; set; }
        public string StickyMfaFingerprint { get; set; }
    }
}
