/*
 * Tests bits of an integer account-control value by casting it to UserAccountControlFlags and
 * calling HasFlag. DoesPasswordExpire returns true when the no-expiry flag is absent.
 */
namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	public static class UserAccountControl
	{
		private static bool HasValue(int userAccountControl, UserAccountControlFlags flag) => ((UserAccountControlFlags)userAccountControl).HasFlag(flag);

		public static bool IsDisabled(int userAccountControl) => HasValue(userAccountControl, UserAccountControlFlags.AccountDisabled);
		public static bool IsAccountLockedOut(int userAccountControl) => HasValue(userAccountControl, UserAccountControlFlags.AccountLockedOut);
		public static bool DoesPasswordExpire(int userAccountControl) => !HasValue(userAccountControl, UserAccountControlFlags.PasswordDoesNotExpire);
	}
}
