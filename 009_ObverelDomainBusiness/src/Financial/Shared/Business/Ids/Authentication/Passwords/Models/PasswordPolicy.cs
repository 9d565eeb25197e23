/*
 * Internal mutable settings for password expiry in days, the minimum length and the required
 * character mix.
 */
namespace Obverel.Domain.Business.Authentication.Passwords.Models
{
    internal class PasswordPolicy
    {
        public int PasswordExpirationInDays { get; set; }
        public int MinimunPasswordLength { get; set; }
        public bool RequireMixedCase { get; set; }
        public bool RequireLetterAndNumbers { get; set; }
    }
}
