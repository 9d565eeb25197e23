/*
 * One page of group ids and names, with the filtered and unfiltered totals.
 */
namespace Obverel.Domain.Models.Group;

public class PagedGroupIdsAndNames
{
    public IEnumerable<GroupIdAndName> Items { get; set; }
    public int TotalFilteredItems { get; set; }
    public int TotalUnfilteredItems { get; set; }
}
