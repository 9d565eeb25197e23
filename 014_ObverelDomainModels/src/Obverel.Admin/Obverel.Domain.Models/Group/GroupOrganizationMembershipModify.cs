/*
 * Names a group by number together with organization memberships; the Update, Remove and Add
 * subclasses add no members, so only their type distinguishes them.
 */
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.Models.Group;

public class GroupOrganizationMembershipModify
{
    public int GroupNumber { get; set; }
    public IEnumerable<OrganizationMembership> Memberships { get; set; }
}

public class GroupOrganizationMembershipUpdate : GroupOrganizationMembershipModify
{
}

public class GroupOrganizationMembershipRemove : GroupOrganizationMembershipModify
{
}

public class GroupOrganizationMembershipAdd : GroupOrganizationMembershipModify
{
}
