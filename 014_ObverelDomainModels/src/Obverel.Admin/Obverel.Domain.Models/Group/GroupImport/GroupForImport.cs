/*
 * Group data for import; it has no permissions, unlike AddGroup, and IsActive starts true, so data
 * that leaves it unset yields an active group.
 */
namespace Obverel.Domain.Models.Group.Import;

public class GroupForImport
{
    public string? Id { get; set; }
    public string DisplayName { get; set; }
    public int PrimaryOrganizationId { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsAgentOnly { get; set; }
    public string? Email { get; set; }
    public string? Sms { get; set; }
    public string? Phone { get; set; }
    public int? DepartmentId { get; set; }
    public bool IsRoundRobin { get; set; }
}
