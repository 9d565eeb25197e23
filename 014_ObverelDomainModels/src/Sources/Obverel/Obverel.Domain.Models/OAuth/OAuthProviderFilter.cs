/*
 * Lists the OAuth provider columns that can be filtered, with sort options from FilterBase.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.OAuth;

public class OAuthProviderFilter : FilterBase<OAuthProviderSortOptions>
{
    public GuidFilter? Id { get; set; }
    public StringFilter? Name { get; set; }
    public StringFilter? ClientId { get; set; }
    /// <summary>
    /// The provider type is filtered as an int here rather than with an EnumFilter.
    /// </summary>
    public IntFilter? AuthenticationProviderTypeId { get; set; }
    public GuidFilter? RefreshTokenId { get; set; }
    public StringFilter? ModifiedBy { get; set; }
    public DateFilter? ModifiedDate { get; set; }
}
