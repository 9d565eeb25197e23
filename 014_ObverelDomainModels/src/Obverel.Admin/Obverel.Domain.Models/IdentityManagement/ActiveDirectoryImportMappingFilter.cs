/*
 * Field conditions for querying Active Directory import mappings, one for each mapping column plus
 * the modifier, with paging and ActiveDirectoryImportMappingSortOptions sorting.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.IdentityManagement;

public class ActiveDirectoryImportMappingFilter : FilterBase<ActiveDirectoryImportMappingSortOptions>
{
    public IntFilter ADTemplatesID { get; set; }
    public StringFilter ADGroup { get; set; }
    public StringFilter Type { get; set; }
    public StringFilter ObveRelValue { get; set; }
    public IntFilter ADParametersID { get; set; }
    public StringFilter DistinguishedName;
    public ReferencedEntityStringIdFilter ModifiedBy { get; set; }
}
