/*
 * One page of organization ids and names, with counts taken after and before filtering.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Organization;

public class PagedOrganizationIdsAndNames
{
    public IEnumerable<OrganizationIdAndName> Items { get; set; }
    public int TotalFilteredItems { get; set; }
    public int TotalUnfilteredItems { get; set; }
}
