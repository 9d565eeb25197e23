/*
 * Holds every field of one user account to import as get-only properties, each set once by the
 * constructor, so a specification cannot change after it is built. A null template id list or null
 * error set is swapped for an empty one at construction, so readers do not meet null there.
 * ResolvableUserId mirrors UserId. The StringLength attributes record the maximum text length of
 * each field, for any data annotation validation run on the object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Obverel.Domain.Models.Licensing.Interfaces;
using Obverel.Domain.Models.User.Errors;
using Obverel.Domain.Models.User.Interfaces;

#nullable enable

namespace Obverel.Domain.Models.User;

/// <summary>
/// An immutable description of a user account as it should be imported (for example from Active Directory),
/// with the errors found while it was put together.
/// </summary>
public class UserSpecification : IUserIdResolvableUser, ILicenseValidatableUserModel
{
    /// <summary>
    /// Takes every value by position; the last nine parameters are optional, so a caller may omit
    /// the authentication source, user id and Windows identifier, the login and persistence flags,
    /// the error set and the three notification choices. canLogin and shouldBePersisted default to
    /// true, and the notification flags default to null.
    /// </summary>
    public UserSpecification(string userId,
                             bool? isMappedToExistingUser,
                             bool isActive,
                             UserType userType,
                             string? firstName,
                             string? lastName,
                             string? displayName,
                             string? emailAddress,
                             string? telephoneNumber,
                             string? address1,
                             string? address2,
                             string? city,
                             string? state,
                             string? zipCode,
                             string? country,
                             string? userDefinedTextTypeField1,
                             string? userDefinedTextTypeField2,
                             string? userDefinedTextTypeField3,
                             int? primaryOrganizationId,
                             int? departmentId,
                             string? locationId,
                             int? timeZoneId,
                             bool? doesTimeZoneHonorDaylightSavingTime,
                             int? homePageId,
                             string? redirectToUrl,
                             string? listFormat,
                             IReadOnlyCollection<string>? userTemplateIdsForPermissionsAndGroups,
                             string? createdByUser,
                             DateTime? createdDate,
                             string? modifiedByUser,
                             DateTime? modifiedDate,
                             int authenticationTypeId,
                             string? authenticationSource = null,
                             string? authenticationUserId = null,
                             string? windowsIdentifier = null,
                             bool canLogin = true,
                             bool shouldBePersisted = true,
                             ErrorContainerSet? errorContainerSet = null,
                             bool? isReceiveNotifyForSelfUpdatesOnly = null,
                             bool? isReceiveEmailNotification = null,
                             bool? isReceiveAnonymousEmailNotification = null)
    {
        UserId = userId;
        // Three-valued: true, false, or null when no value is given.
        IsMappedToExistingUser = isMappedToExistingUser;
        IsActive = isActive;
        UserType = userType;
        FirstName = firstName;
        LastName = lastName;
        DisplayName = displayName;
        EmailAddress = emailAddress;
        TelephoneNumber = telephoneNumber;
        Address1 = address1;
        Address2 = address2;
        City = city;
        State = state;
        ZipCode = zipCode;
        Country = country;
        UserDefinedTextTypeField1 = userDefinedTextTypeField1;
        UserDefinedTextTypeField2 = userDefinedTextTypeField2;
        UserDefinedTextTypeField3 = userDefinedTextTypeField3;
        PrimaryOrganizationId = primaryOrganizationId;
        DepartmentId = departmentId;
        LocationId = locationId;
        TimeZoneId = timeZoneId;
        DoesTimeZoneHonorDaylightSavingTime = doesTimeZoneHonorDaylightSavingTime;
        HomePageId = homePageId;
        // The redirectToUrl parameter is stored under the longer property name
        // RedirectToUrlAfterSubmitOfIssue.
        RedirectToUrlAfterSubmitOfIssue = redirectToUrl;
        ListFormat = listFormat;
        // A null template id list becomes an empty array, so
        // UserTemplateIdsForPermissionsAndGroups can be enumerated without a null check; a
        // non-null collection is kept as the same instance, so later changes the caller makes to
        // it show through this property.
        UserTemplateIdsForPermissionsAndGroups = userTemplateIdsForPermissionsAndGroups ?? Array.Empty<string>();
        CreatedByUser = createdByUser;
        CreatedDate = createdDate;
        ModifiedByUser = modifiedByUser;
        ModifiedDate = modifiedDate;
        AuthenticationTypeId = authenticationTypeId;
        AuthenticationSource = authenticationSource;
        AuthenticationUserId = authenticationUserId;
        WindowsIdentifier = windowsIdentifier;
        CanLogin = canLogin;
        ShouldBePersisted = shouldBePersisted;
        // A null error set falls back to ErrorContainerSet.Empty, so Errors holds that set instead
        // of null.
        Errors = errorContainerSet ?? ErrorContainerSet.Empty;
        IsReceiveNotifyForSelfUpdatesOnly = isReceiveNotifyForSelfUpdatesOnly;
        IsReceiveEmailNotification = isReceiveEmailNotification;
        IsReceiveAnonymousEmailNotification = isReceiveAnonymousEmailNotification;
    }

    /// <summary>
    /// UserId is the only string parameter not declared nullable, and it is capped at 50
    /// characters.
    /// </summary>
    [StringLength(50)]
    public string UserId { get; }
    /// <summary>
    /// Returns UserId itself, so the two always agree.
    /// </summary>
    public string ResolvableUserId => UserId;
    public bool? IsMappedToExistingUser { get; }
    public bool IsActive { get; }
    public UserType UserType { get; }
    [StringLength(50)]
    public string? FirstName { get; }
    [StringLength(50)]
    public string? LastName { get; }
    [StringLength(50)]
    public string? DisplayName { get; }
    /// <summary>
    /// Email addresses get 100 characters, twice the 50 allowed for most name and address fields.
    /// </summary>
    [StringLength(100)]
    public string? EmailAddress { get; }
    [StringLength(50)]
    public string? TelephoneNumber { get; }
    [StringLength(50)]
    public string? Address1 { get; }
    [StringLength(50)]
    public string? Address2 { get; }
    [StringLength(50)]
    public string? City { get; }
    [StringLength(50)]
    public string? State { get; }
    /// <summary>
    /// ZipCode and Country are capped at 20 characters.
    /// </summary>
    [StringLength(20)]
    public string? ZipCode { get; }
    [StringLength(20)]
    public string? Country { get; }
    [StringLength(50)]
    public string? UserDefinedTextTypeField1 { get; }
    [StringLength(50)]
    public string? UserDefinedTextTypeField2 { get; }
    [StringLength(50)]
    public string? UserDefinedTextTypeField3 { get; }
    public int? PrimaryOrganizationId { get; }
    public int? DepartmentId { get; }
    /// <summary>
    /// LocationId, the redirect URL and ListFormat are capped at 25 characters.
    /// </summary>
    [StringLength(25)]
    public string? LocationId { get; }
    public int? TimeZoneId { get; }
    public bool? DoesTimeZoneHonorDaylightSavingTime { get; }
    public int? HomePageId { get; }
    [StringLength(25)]
    public string? RedirectToUrlAfterSubmitOfIssue { get; }
    [StringLength(25)]
    public string? ListFormat { get; }
    /// <summary>
    /// Never null after construction, though it can be empty.
    /// </summary>
    public IReadOnlyCollection<string> UserTemplateIdsForPermissionsAndGroups { get; }
    public string? CreatedByUser { get; }
    public DateTime? CreatedDate { get; }
    public string? ModifiedByUser { get; }
    public DateTime? ModifiedDate { get; }
    /// <summary>
    /// A plain int, unlike most fields here, so every specification carries an authentication type
    /// id.
    /// </summary>
    public int AuthenticationTypeId { get; }
    public string? AuthenticationSource { get; }
    public string? AuthenticationUserId { get; }
    public string? WindowsIdentifier { get; }
    /// <summary>
    /// True unless the constructor was told otherwise, as is ShouldBePersisted.
    /// </summary>
    public bool CanLogin { get; }
    public bool ShouldBePersisted { get; }
    public ErrorContainerSet Errors { get; }
    /// <summary>
    /// These three flags stay null when the constructor was not given them.
    /// </summary>
    public bool? IsReceiveNotifyForSelfUpdatesOnly { get; }
    public bool? IsReceiveEmailNotification { get; }
    public bool? IsReceiveAnonymousEmailNotification { get; }
}
