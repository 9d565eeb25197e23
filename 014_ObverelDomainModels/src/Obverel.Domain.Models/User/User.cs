/*
 * A user account as read back from the system. It adds to BaseUser the account number,
 * authentication settings, references to related entities, login tracking, audit data and
 * dashboard settings. Only LoginAttempts, CreatedDate and the number are always set; the rest may
 * be null.
 */
using System;

namespace Obverel.Domain.Models.User;

/// <summary>
/// A user account as it is read from the system.
/// </summary>
public class User : BaseUser
{
    public int UserNumber { get; set; }
    public int AuthenticationType { get; set; }
    public string? AuthenticationSource { get; set; }
    public string? AuthenticationUserId { get; set; }
    public ReferencedEntity<int, int>? PrimaryOrganization { get; set; }
    public ReferencedEntity<string, int>? Location { get; set; }
    public ReferencedEntity<int, int>? DefaultAsset { get; set; }
    public DateTime? LastLogin { get; set; }
    public int LoginAttempts { get; set; }
    public string? CreatedBy { get; set; }
    public int? CreatedByUserNumber { get; set; }
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// Modification is recorded only by user number, while creation also keeps the CreatedBy text.
    /// </summary>
    public int? ModifiedByUserNumber { get; set; }
    public DateTime? ModifiedDate { get; set; }
    public bool IsSystemUser { get; set; }
    public int? DashboardReload { get; set; }
    public bool? DashboardShowTimer { get; set; }
}
