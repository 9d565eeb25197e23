namespace Obverel.Domain.Models.User;

/// <summary>
/// The few properties of an active user or group that authorization checks read.
/// </summary>
public class UserInfoForClaimCheck
{
    public string Id { get; set; }
    public int? PrimaryOrganizationId { get; set; }
    public int AuthenticationType { get; set; }
    public string DisplayName { get; set; }
    public int TimeZone { get; set; }
    public HomePage HomePage { get; set; }
    /// <summary>
    /// IsSysAdmin and IsAgent are independent flags; nothing here keeps them exclusive.
    /// </summary>
    public bool IsSysAdmin { get; set; }
    public bool IsAgent { get; set; }
}
