/*
 * Paged, sortable conditions on Active Directory user attributes: label and property names as
 * strings, and ExtProperty as a boolean.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.IdentityManagement;

public class ActiveDirectoryUserAttributeFilter : FilterBase<ActiveDirectoryUserAttributeSortOptions>
{
    public StringFilter LabelName { get; set; }
    public StringFilter PropertyName { get; set; }
    public BooleanFilter ExtProperty { get; set; }
}
