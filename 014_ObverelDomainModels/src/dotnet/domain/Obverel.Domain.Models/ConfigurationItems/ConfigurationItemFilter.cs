/*
 * Advanced filter over configuration items; the modifier can be matched as a string by
 * ModifiedByUserId or as an int by ModifiedByUserIid, and there are no creation audit criteria.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.ConfigurationItems;

public class ConfigurationItemFilter : AdvancedFilter<ConfigurationItemFilter>
{
    public IntFilter? Id { get; set; }

    public IntFilter? Iid { get; set; }

    public StringFilter? Name { get; set; }

    public StringFilter? Type { get; set; }

    public BooleanFilter? IsActive { get; set; }

    public StringFilter? Description { get; set; }

    public StringFilter? ModifiedByUserId { get; set; }

    public IntFilter? ModifiedByUserIid { get; set; }

    public DateFilter? ModifiedDate { get; set; }
}
