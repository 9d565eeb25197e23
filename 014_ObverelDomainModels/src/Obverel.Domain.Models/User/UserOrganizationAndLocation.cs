namespace Obverel.Domain.Models.User;

/// <summary>
/// The primary organization and the location of a user, by id and name.
/// </summary>
public class UserOrganizationAndLocation
{
    public string UserID { get; set; }
    public int? PrimaryOrganizationId { get; set; }
    public string PrimaryOrganizationName { get; set; }
    /// <summary>
    /// The location is carried both as its string id and as its numeric Iid; either may be absent.
    /// </summary>
    public string LocationID { get; set; }
    public string LocationName { get; set; }
    public int? LocationIid { get; set; }
}
