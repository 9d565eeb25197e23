/*
 * Changes to a user's organization memberships. The three subclasses add no members and differ
 * only by type, which tells an update, a removal and an addition apart.
 */
using System.Collections.Generic;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.Models.User;

public class OrganizationMembershipModify
{
    public int UserNumber { get; set; }
    public IEnumerable<OrganizationMembership> Memberships { get; set; }
}

public class OrganizationMembershipUpdate : OrganizationMembershipModify
{
}

public class OrganizationMembershipRemove : OrganizationMembershipModify
{
}

public class OrganizationMembershipAdd : OrganizationMembershipModify
{
}
