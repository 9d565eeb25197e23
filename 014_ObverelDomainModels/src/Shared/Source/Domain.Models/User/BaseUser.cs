using System;
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.User;

/// <summary>
/// The base class for a user account.
/// </summary>
public abstract class BaseUser
{
    /// <summary>
    /// The unique id given to the user account.
    /// </summary>
    public string? Id { get; set; }
    /// <summary>
    /// Is this an active agent in the system?
    /// </summary>
    public bool IsAgent { get; set; }
    /// <summary>
    /// The first name of the user
    /// </summary>
    public string? FirstName { get; set; }
    /// <summary>
    /// The last name of the user
    /// </summary>
    public string? LastName { get; set; }
    /// <summary>
    /// The name which will be used in the interface to identify this user
    /// </summary>
    public string? DisplayName { get; set; }
    /// <summary>
    /// Is the account active. If s soft delete has been done then this could be false.
    /// </summary>
    public bool IsActive { get; set; }
    /// <summary>
    /// Is this account able to login to the system.
    /// </summary>
    public bool CanLogin { get; set; }
    /// <summary>
    /// A system administrator who can configure the entire system.
    /// </summary>
    public bool IsSysAdmin { get; set; }
    /// <summary>
    /// The main phone number of the user
    /// </summary>
    public string? PhoneNumber { get; set; }
    /// <summary>
    /// The email address of the user
    /// </summary>
    public string? Email { get; set; }
    /// <summary>
    /// When SMS notifications are turned on this number should be used for text messages
    /// </summary>
    public string? Sms { get; set; }
    /// <summary>
    /// The id of the department this agent belongs to in the system.
    /// </summary>
    public int? DepartmentId { get; set; }
    /// <summary>
    /// The time zone that should be used to display date and time values for this user.
    /// </summary>
    public int TimeZone { get; set; }
    /// <summary>
    /// Should daylight savings time be taken into consideration when reading or recording dates and times for this user or should it be ignored.
    /// </summary>
    public bool ShouldHonorDaylightSavingsTime { get; set; }
    /// <summary>
    /// Address parts are free text; none is required or checked here.
    /// </summary>
    public string? AddressOne { get; set; }
    public string? AddressTwo { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Zip { get; set; }
    public string? Country { get; set; }
    /// <summary>
    /// 0 - Ticket / 1 - List
    /// 
    /// Ticket views are used when viewing multiple tickets at the same time, and List was used for specifying which fields
    /// should be displayed for each ticket. (Note: No longer needed after 14.0)
    /// </summary>
    public string? ListFormat { get; set; }
    public Permission Permissions { get; set; }
    /// <summary>
    /// Rebuilt on every read; see GetPermissions.
    /// </summary>
    public IEnumerable<Permission> PermissionsList => GetPermissions();
    public IEnumerable<UserDefinedFieldValue> Udf { get; set; }
    public HomePage HomePage { get; set; }
    public Guid? IssueHubTab { get; set; }
    public RedirectAfterIssueSubmit RedirectAfterIssueSubmit { get; set; }

    /// <summary>
    /// Lists each declared Permission whose bits are all set. HasFlag of a zero member is always
    /// true, so such a member, if declared, always appears. Combined members appear beside their
    /// parts.
    /// </summary>
    private IEnumerable<Permission> GetPermissions()
    {
        // HasFlag runs when the result is enumerated, so a later change to Permissions shows up
        // there.
        return from Permission flag in System.Enum.GetValues(Permissions.GetType()) where Permissions.HasFlag(flag) select flag;
    }
}
