/*
 * Pairs filtered organization ids and names with the count taken before filtering.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Organization;

public class FilteredOrganizationIdsAndNamesWithUnfilteredTotal
{
    public IEnumerable<OrganizationIdAndName> FilteredOrganizations { get; set; }
    public int UnfilteredTotal { get; set; }
}
