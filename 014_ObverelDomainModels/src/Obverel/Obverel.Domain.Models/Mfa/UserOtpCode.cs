/*
 * Extends HashedPassword with the owning user number and a UTC expiration.
 */
namespace Obverel.Domain.Models.Mfa
{
    public class UserOtpCode : HashedPassword
    {
        public int UserNbr { get; set; }
        public DateTimeOffset ExpirationUtc { get; set; }
    }
}
