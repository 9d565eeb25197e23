/*
 * Records one MFA attempt: the code, the UTC time of the attempt and whether it succeeded.
 */
namespace Obverel.Domain.Models.mfa
{
    public class UserMfaHistory
    {
        public bool WasSuccessful { get; set; }
        public DateTime AttemptDateUtc { get; set; }
        public string Code { get; set; }
    }
}
