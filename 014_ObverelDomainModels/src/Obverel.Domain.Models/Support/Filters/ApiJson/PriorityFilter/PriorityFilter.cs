/*
 * Holds advanced field filters for priorities, covering Id, Iid, the text fields, display order,
 * and the creator and modifier user Iids and dates. It has no filters for the CreatedBy and
 * ModifiedBy names that ViewPriority carries.
 */
using System.Text.Json;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Priorities;

public class PriorityFilter : AdvancedFilter<PriorityFilter>
{
    public IntFilter Id { get; set; }
    public IntFilter Iid { get; set; }
    public StringFilter Name { get; set; }
    public FloatFilter DisplayOrder { get; set; }
    public StringFilter Message { get; set; }
    public StringFilter Color { get; set; }
    public IntFilter CreatedByUserIid { get; set; }
    public DateFilter CreatedDate { get; set; }
    public IntFilter ModifiedByUserIid { get; set; }
    public DateFilter ModifiedDate { get; set; }
}
