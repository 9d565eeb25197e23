/*
 * Holds an organization Id and Name with membership flags, and the comparer orders on Id and two
 * of these flags.
 */
namespace Obverel.Domain.Models.Organization;

public class OrganizationMembership
{
    public int Id { get; set; }
    public string Name { get; set; }
    public bool AllowIssueEditingWithEditPermissions { get; set; }
    public bool CanViewUsers { get; set; }
    public bool IsPrimary { get; set; }
}
