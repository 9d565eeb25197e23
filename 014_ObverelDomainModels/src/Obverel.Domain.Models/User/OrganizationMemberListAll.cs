namespace Obverel.Domain.Models.User;

/// <summary>
/// A row of the list of the members of an organization.
/// </summary>
public class OrganizationMemberListAll
{
    public string UserID { get; set; }
    public int UserNumber { get; set; }
    public string DisplayName { get; set; }
    /// <summary>
    /// Nullable: a member may have no primary organization.
    /// </summary>
    public int? PrimaryOrganizationId { get; set; }
    public string PrimaryOrganizationName { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string RecordType { get; set; }
    public bool IsAgent { get; set; }
}
