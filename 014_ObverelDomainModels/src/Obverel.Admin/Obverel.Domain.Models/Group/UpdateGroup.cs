/*
 * Input for changing a group: the same members as AddGroup plus GroupNumber, as on Group; the
 * audit fields and personal names found on Group are absent.
 */
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Models.Group;

public class UpdateGroup
{
    public int GroupNumber { get; set; }
    public string? Id { get; set; }
    public string DisplayName { get; set; }
    public bool IsActive { get; set; }
    public int PrimaryOrganizationId { get; set; }
    public bool IsAgentOnly { get; set; }
    public string? Email { get; set; }
    public string? Sms { get; set; }
    public string? Phone { get; set; }
    public int? DepartmentId { get; set; }
    public bool IsRoundRobin { get; set; }
    public Permission Permissions { get; set; }
}
