/*
 * Filters memberships by member user number. IsUserAdmin is a plain bool, so it is false unless
 * set.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Organization;

public class OrganizationMembershipFilter : FilterBase<OrganizationMembershipSortOptions>
{
    public IntFilter MemberUserNumber { get; set; }
    public bool IsUserAdmin { get; set; }
}
