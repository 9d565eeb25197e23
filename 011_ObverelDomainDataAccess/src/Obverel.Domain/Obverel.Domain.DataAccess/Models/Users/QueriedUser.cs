/*
 * Flat record of one user as queried. It holds names, contact and address text, permissions, home
 * page and authentication details. It also holds location, organization and default asset
 * references, login counters and audit data.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.Users;

public class QueriedUser
{
    public string Id { get; set; }

    public bool IsAgent { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string DisplayName { get; set; }

    public bool IsActive { get; set; }

    public bool CanLogin { get; set; }

    public bool IsSysAdmin { get; set; }

    public string PhoneNumber { get; set; }

    public string Email { get; set; }

    public string Sms { get; set; }

    public int? DepartmentId { get; set; }

    /// <summary>
    /// An integer time zone id, with daylight saving handled by the flag that follows.
    /// </summary>
    public int TimeZone { get; set; }

    public bool ShouldHonorDaylightSavingsTime { get; set; }

    public string AddressOne { get; set; }

    public string AddressTwo { get; set; }

    public string City { get; set; }

    public string State { get; set; }

    public string Zip { get; set; }

    public string Country { get; set; }

    public Obverel.Domain.Models.Permissions.Permission Permissions { get; set; }

    public Obverel.Domain.Models.User.HomePage HomePage { get; set; }

    public Guid? IssueHubTab { get; set; }

    public string RedirectAsText { get; set; }

    public int UserNumber { get; set; }

    public int AuthenticationType { get; set; }

    public string AuthenticationSource { get; set; }

    public string AuthenticationUserId { get; set; }

    /// <summary>
    /// Location, organization and default asset each appear as an id, an Iid and a name. The
    /// integer parts are nullable, so an unset reference stays null.
    /// </summary>
    public string LocationId { get; set; }

    public int? LocationIid { get; set; }

    public string LocationName { get; set; }

    public int? PrimaryOrganizationId { get; set; }

    public int? PrimaryOrganizationIid { get; set; }

    public string PrimaryOrganizationName { get; set; }

    public int? DefaultAssetId { get; set; }

    public int? DefaultAssetIid { get; set; }

    public string DefaultAssetName { get; set; }

    /// <summary>
    /// Nullable, so a user may have no recorded last login, while LoginAttempts is always a number.
    /// </summary>
    public DateTime? LastLogin { get; set; }

    public int LoginAttempts { get; set; }

    /// <summary>
    /// Creator and modifier are kept by nullable user numbers. CreatedDate is non-nullable, and
    /// ModifiedDate may be null.
    /// </summary>
    public int? CreatedByUserNumber { get; set; }

    public DateTime CreatedDate { get; set; }

    public string CreatedBy { get; set; }

    public int? ModifiedByUserNumber { get; set; }

    public DateTime? ModifiedDate { get; set; }

    public bool IsSystemUser { get; set; }

    /// <summary>
    /// Dashboard settings are nullable, so an unset preference stays null rather than zero or
    /// false.
    /// </summary>
    public int? DashboardReload { get; set; }

    public bool? DashboardShowTimer { get; set; }
}
