/*
 * Summarizes a user's MFA status and remaining backup codes, and whether email MFA is possible and
 * whether MFA is required.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Mfa
{
    public class UserMfaSummary
    {
        public int UserNbr { get; set; }
        /// <summary>
        /// The status is serialized as a number, not as an enum name.
        /// </summary>
        [JsonConverter(typeof(JsonNumberEnumConverter<MfaStatus>))]
        public MfaStatus MfaStatus { get; set; }
        public int BackupCodesRemaining { get; set; }

        public bool CanUserEmailMfa { get; set; }
        public bool IsMfaRequired { get; set; }
    }
}
