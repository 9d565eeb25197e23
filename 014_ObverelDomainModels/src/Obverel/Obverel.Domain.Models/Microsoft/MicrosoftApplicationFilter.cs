/*
 * Defines filtering for lists of Microsoft applications. The root type pairs the field filter with
 * sort options, and the field filter holds one nullable filter for each column.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Microsoft;

/// <summary>
/// The body is empty; all behavior comes from AdvancedRootFilter with these two type arguments.
/// </summary>
public class AdvancedMicrosoftApplicationFilter : AdvancedRootFilter<MicrosoftApplicationFilter, MicrosoftApplicationSortOptions>{}

/// <summary>
/// Passes its own type to AdvancedFilter, the same self-referencing pattern that the authentication
/// provider filter uses.
/// </summary>
public class MicrosoftApplicationFilter : AdvancedFilter<MicrosoftApplicationFilter>
{
    public GuidFilter? Id { get; set; }
    public StringFilter? Name { get; set; }
    public StringFilter? AzureInstanceTypeName { get; set; }
    public EnumFilter<MicrosoftApplicationAuthMethod>? AuthMethod { get; set; }
    public DateFilter? CertificateExpiration { get; set; }
    public StringFilter? TenantId { get; set; }
    public StringFilter? ClientId { get; set; }
    /// <summary>
    /// Users are filtered as referenced entities with string ids, unlike Id, which uses a
    /// GuidFilter.
    /// </summary>
    public ReferencedEntityStringIdFilter? CreatedByUser { get; set; }
    public DateFilter? CreatedDate { get; set; }
    public ReferencedEntityStringIdFilter? ModifiedByUser { get; set; }
    public DateFilter? ModifiedDate { get; set; }
}
