/*
 * Search criteria for user accounts, sorted by UserSortOptions. It adds one filter per user
 * property to the organization, agent and sysadmin filters inherited from BaseUserFilter. Each
 * filter's type matches the kind of value it tests: text, numbers, flags, dates, a GUID, or
 * references to organizations, locations and assets.
 */
using System.Collections.Generic;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.User;

public class UserFilter : BaseUserFilter<UserSortOptions>
{
    public IntFilter UserNumber { get; set; }
    public StringFilter UserId { get; set; }
    public StringFilter UserIdOrDisplayName { get; set; }
    /// <summary>
    /// A reference filter on the primary organization, next to the plain PrimaryOrganizationId
    /// number filter inherited from BaseUserFilter.
    /// </summary>
    public ReferencedEntityIntIdFilter PrimaryOrganization { get; set; }
    public StringFilter DisplayName { get; set; }
    public StringFilter RecordType { get; set; }
    public StringFilter FirstName { get; set; }
    public StringFilter LastName { get; set; }
    public BooleanFilter IsActive { get; set; }
    public BooleanFilter CanLogin { get; set; }
    public BooleanFilter IsSystemUser { get; set; }
    public IntFilter AuthenticationType { get; set; }
    public StringFilter PhoneNumber { get; set; }
    public StringFilter Email { get; set; }
    public StringFilter Sms { get; set; }
    public ReferencedEntityStringIdFilter Location { get; set; }
    public IntFilter DepartmentId { get; set; }
    public IntFilter TimeZone { get; set; }
    public BooleanFilter ShouldHonorDaylightSavingTime { get; set; }
    public StringFilter AddressOne { get; set; }
    public StringFilter AddressTwo { get; set; }
    public StringFilter City { get; set; }
    public StringFilter State { get; set; }
    public StringFilter Zip { get; set; }
    public StringFilter Country { get; set; }
    public StringFilter AuthenticationSource { get; set; }
    public StringFilter AuthenticationUserId { get; set; }
    public IntFilter HomePageId { get; set; }
    public GuidFilter IssueHubTab { get; set; }
    public StringFilter RedirectAsText { get; set; }
    public DateFilter LastLogin { get; set; }
    public IntFilter LoginAttempts { get; set; }
    public StringFilter CreatedBy { get; set; }
    public IntFilter CreatedByUserNumber { get; set; }
    public DateFilter CreatedDate { get; set; }
    public IntFilter ModifiedByUserNumber { get; set; }
    public DateFilter ModifiedDate { get; set; }
    public ReferencedEntityIntIdFilter DefaultAsset { get; set; }
    public IntFilter GroupMembership { get; set; }
    /// <summary>
    /// User-defined field filters. Only IUserUdfFilter implementations fit here, so organization
    /// field filters cannot be passed.
    /// </summary>
    public IEnumerable<IUserUdfFilter> Udfs { get; set; }
}
