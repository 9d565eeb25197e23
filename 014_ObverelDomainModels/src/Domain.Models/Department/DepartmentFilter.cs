/*
 * Holds per-field query criteria for departments on top of FilterBase sorted by
 * DepartmentSortOptions. Each criterion starts null until a caller assigns one. Because IntFilter
 * converts implicitly from int, writing Id = 5 yields a MatchAny filter with Values [5].
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Department
{
    public class DepartmentFilter : FilterBase<DepartmentSortOptions>
    {
        public IntFilter? Id { get; set; } = null;

        public StringFilter? Name { get; set; } = null;

        public BooleanFilter? IsActive { get; set; } = null;

        public BooleanFilter? IsInternal { get; set; } = null;

        public IntFilter? CreatedByUserNumber { get; set; } = null;

        public DateFilter? CreatedDate { get; set; } = null;

        public IntFilter? ModifiedByUserNumber { get; set; } = null;

        public DateFilter? ModifiedDate { get; set; } = null;
    }
}
