/*
 * Advanced filter over classes whose properties match ViewClass by name, except that audit users
 * can be filtered only by Iid, not by the CreatedBy or ModifiedBy names.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Classes;

public class ClassFilter : AdvancedFilter<ClassFilter>
{
    public IntFilter? Iid { get; set; }

    public IntFilter? Id { get; set; }

    public StringFilter? Name { get; set; }

    public FloatFilter? DisplayOrder { get; set; }

    public IntFilter? CreatedByUserIid { get; set; }

    public DateFilter? CreatedDate { get; set; }

    public IntFilter? ModifiedByUserIid { get; set; }

    public DateFilter? ModifiedDate { get; set; }

    /// <summary>
    /// BooleanFilter covers the nullable IsActive flag in ViewClass.
    /// </summary>
    public BooleanFilter? IsActive { get; set; }
}
