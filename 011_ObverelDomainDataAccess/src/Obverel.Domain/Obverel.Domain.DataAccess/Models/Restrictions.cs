/*
 * Groups the group and organization shares of items. Each group share pairs an ItemID with a
 * group's string id and number, and each organization share pairs it with an organization id.
 */
using System.Collections.Generic;

namespace Obverel.Domain.DataAccess.Models;

public class Restrictions
{
    public IEnumerable<GroupSharedWith> GroupRestrictions { get; set; }

    public IEnumerable<OrganizationSharedWith> OrganizationRestrictions { get; set; }
}

public class GroupSharedWith
{
    public string ItemID { get; set; }

    public string SharedGroupId { get; set; }

    public int SharedGroupNbr { get; set; }
}

public class OrganizationSharedWith
{
    public string ItemID { get; set; }

    public string OrganizationId { get; set; }
}
