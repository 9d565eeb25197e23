/*
 * Paged, sortable conditions on Active Directory user mappings by property name, user-defined
 * field id and modifier.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.IdentityManagement;

public class ActiveDirectoryUserMappingFilter : FilterBase<ActiveDirectoryUserMappingSortOptions>
{
    public StringFilter PropertyName { get; set; }
    public IntFilter UserDefinedFieldId { get; set; }
    public ReferencedEntityStringIdFilter ModifiedBy { get; set; }
}
