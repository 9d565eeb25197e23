/*
 * Pairs a filtered set of group ids and names with the unfiltered total count.
 */
namespace Obverel.Domain.Models.Group;

public class FilteredGroupIdsAndNamesWithUnfilteredTotal
{
    public IEnumerable<GroupIdAndName> FilteredGroups { get; set; }
    public int UnfilteredTotal { get; set; }
}
