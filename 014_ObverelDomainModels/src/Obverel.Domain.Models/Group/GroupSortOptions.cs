/*
 * Group sortable columns, numbered implicitly from 0 in declaration order; DisplayName is 0.
 */
namespace Obverel.Domain.Models.Group
{
    public enum GroupSortOptions
    {
        DisplayName,
        IsActive,
        IsRoundRobin,
        Id,
        PrimaryOrganizationId,
        UserTypeId,
        GroupNumber,
        IsAgentOnly
    }
}
