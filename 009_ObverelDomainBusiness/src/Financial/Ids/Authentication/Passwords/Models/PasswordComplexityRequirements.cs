/*
 * Immutable set of password rules: the minimum length, whether mixed case and letters with digits
 * are required, and how many earlier passwords the history check covers, all fixed at
 * construction.
 */
namespace Obverel.Domain.Business.Authentication.Passwords.Models
{
    public class PasswordComplexityRequirements
    {
        public PasswordComplexityRequirements(int minimumLength, bool requireMixedCase,
            bool requireAlphaNumeric, int passwordHistoryToCheck)
        {
            MinimumLength = minimumLength;
            RequireMixedCase = requireMixedCase;
            RequireAlphaNumeric = requireAlphaNumeric;
            PasswordHistoryToCheck = passwordHistoryToCheck;
        }

        public int MinimumLength { get; }
        public bool RequireMixedCase { get; }
        public bool RequireAlphaNumeric { get; }
        public int PasswordHistoryToCheck { get; }
    }
}
