/*
 * Converts a stored user-password row into the HashedPassword value used for verification,
 * rejecting rows with a negative hasher id or a missing hash first.
 */
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Authentication.ExtensionMethods
{
    internal static class UserPasswordExtensionMethods
    {
        private const string _hashMissing = "Hash was missing";
        private const string _hasherIdMissing = "Hash Id is required for";
        private const string _workFactorTooLarge = "Workfactor is too large unable to convert to integer";

        public static HashedPassword ToHashedPassword(this ViewUserPassword password)
        {
            Throw.If<ArgumentException>(password.HasherId < 0, _hasherIdMissing);
            Throw.IfIsNull(password.Hash, _hashMissing);
            // Checked before the cast below so that the (int) conversion cannot overflow. For
            // example, 2147483648 is rejected instead of being converted.
            Throw.If<ArgumentException>(password.WorkFactor > int.MaxValue, _workFactorTooLarge);
            return new HashedPassword(password.Hash!, password.Salt, (int) password.WorkFactor, password.HasherId);
        }
    }
}
