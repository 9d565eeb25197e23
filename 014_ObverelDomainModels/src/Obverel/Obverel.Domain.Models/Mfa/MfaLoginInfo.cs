/*
 * Reports a user's MFA status and whether MFA is allowed at login.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Mfa
{
    public class MfaLoginInfo
    {
        /// <summary>
        /// The converter writes the status as its number rather than its name.
        /// </summary>
        [JsonConverter(typeof(JsonNumberEnumConverter<MfaStatus>))]
        public MfaStatus Status { get; set; }
        public bool IsMfaAllowed { get; set; }
    }
}
