/*
 * Read-only user view exposing five getters for license checks.
 */
namespace Obverel.Domain.Models.Licensing.Interfaces
{
    public interface ILicenseValidatableUserModel
    {
        string UserId { get; }
        Obverel.Domain.Models.User.UserType UserType { get; }
        bool IsActive { get; }
        /// <summary>
        /// Nullable: null means unset, distinct from false.
        /// </summary>
        bool? IsMappedToExistingUser { get; }

        bool ShouldBePersisted { get; }
    }
}
