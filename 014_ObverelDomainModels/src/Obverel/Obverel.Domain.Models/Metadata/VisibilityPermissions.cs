/*
 * Holds independent boolean flags for administration, read-only administration, seeing others'
 * issues, managing projects, and internal organization or department membership; each flag
 * defaults to false.
 */
namespace Obverel.Domain.Models.Metadata;

public class VisibilityPermissions
{
    public bool IsReadOnlyAdministrator { get; set; }
    public bool CanAdministrate { get; set; }
    public bool CanSeeOthersIssues { get; set; }
    public bool CanManageProjects { get; set; }
    public bool IsInInternalPrimaryOrganization { get; set; }
    public bool IsInInternalDepartment { get; set; }
}
