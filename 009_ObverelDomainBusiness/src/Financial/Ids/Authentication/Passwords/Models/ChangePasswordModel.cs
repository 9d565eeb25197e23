/*
 * Immutable input for a password change. It holds the passwords, the target and acting user ids,
 * the admin-screen flag and an optional domain id, and works out the self-change flag once in the
 * constructor.
 */
namespace Obverel.Domain.Business.Authentication.Passwords.Models
{
    public class ChangePasswordModel
    {
        public ChangePasswordModel(
            string forUserId,
            string currentPassword,
            string newPassword,
            string repeatedPassword,
            string byUserId,
            bool isAdminScreen,
            int? domainId = null
        )
        {
            ForUserId = forUserId;
            CurrentPassword = currentPassword;
            NewPassword = newPassword;
            RepeatedPassword = repeatedPassword;
            ByUserId = byUserId;
            // The comparison ignores case under the current culture, so a byUserId of "ABC"
            // changing "abc" counts as a self-change; a null forUserId throws here.
            IsUserChangingOwnPassword = ForUserId.Equals(ByUserId, System.StringComparison.CurrentCultureIgnoreCase);
            IsAdminScreen = isAdminScreen;
            DomainId = domainId;
        }

        public string CurrentPassword { get; }
        public string NewPassword { get; }
        public string RepeatedPassword { get; }
        public string ForUserId { get; }
        public string ByUserId { get; }
        public bool IsUserChangingOwnPassword { get; }
        public bool IsAdminScreen { get; }
        public int? DomainId { get; }
    }
}
