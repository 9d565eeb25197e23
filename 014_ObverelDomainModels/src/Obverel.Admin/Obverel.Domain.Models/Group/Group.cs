/*
 * Full group record held in public fields: identity and number, flags, organization and
 * department, contact details and permissions. Audit data has a required CreatedDate, while the
 * modification date and both user numbers are nullable.
 */
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Models.Group;

public class Group
{
    public string? Id;
    public string DisplayName;
    public int GroupNumber;
    public bool IsActive;
    public int PrimaryOrganizationId;
    public bool IsAgentOnly;
    public string FirstName;
    public string LastName;
    public string? Email;
    public string? Sms;
    public string? Phone;
    public int? DepartmentId;
    public bool IsRoundRobin;
    public Permission Permissions;
    public DateTime? ModifiedDate;
    public DateTime CreatedDate;
    public int? ModifiedByUserNumber;
    public int? CreatedByUserNumber;
}
