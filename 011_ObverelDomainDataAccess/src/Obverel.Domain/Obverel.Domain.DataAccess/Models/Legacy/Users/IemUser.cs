/*
 * Immutable user record. CloneWith builds a new copy and replaces only the fields given as
 * Optional arguments.
 */
using Obverel.Domain.Models;
using static Obverel.Domain.Common.Infrastructure.OptionalExtensions;

namespace Obverel.Domain.DataAccess.Models.Legacy.Users;

public class IemUser
{
    public string Id { get; }

    public string EmailAddress { get; }

    public bool CanLogin { get; }

    public bool IsActive { get; }

    public int PrimaryOrganizationId { get; }

    public string LocationID { get; }

    /// <summary>
    /// Leaves every property at its default: null strings, false flags and a zero organization id.
    /// </summary>
    public IemUser() { }

    public IemUser(string id, string emailAddress, bool canLogin, bool isActive, int primaryOrganizationId, string locationID) {
        Id = id;
        EmailAddress = emailAddress;
        CanLogin = canLogin;
        IsActive = isActive;
        PrimaryOrganizationId = primaryOrganizationId;
        LocationID = locationID;
    }

    public IemUser CloneWith(Optional<string> newId = default(Optional<string>), Optional<string> newEmailAddress = default(Optional<string>), Optional<bool> newCanLogin = default(Optional<bool>), Optional<bool> newIsActive = default(Optional<bool>), Optional<int> newOrganizationID = default(Optional<int>), Optional<string> newLocationID = default(Optional<string>), Optional<int?> newLocationIid = default(Optional<int?>)) {
        // Each Optional falls back through Or to the current value. For example, passing only
        // newEmailAddress gives a copy that differs from this one in EmailAddress alone.
        return new IemUser(newId.Or(Id), newEmailAddress.Or(EmailAddress), newCanLogin.Or(CanLogin), newIsActive.Or(IsActive), newOrganizationID.Or(PrimaryOrganizationId), newLocationID.Or(LocationID));
    }
}
