/*
 * Lists the authentication provider columns that can be filtered, each with a nullable filter
 * typed to match the column: Guid for Id, boolean for IsActive, an enum filter for ProviderType,
 * dates for audit times and referenced-entity filters for audit users.
 */
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.OAuth
{
    public class AuthenticationProviderFilter : AdvancedFilter<AuthenticationProviderFilter>
    {
        public GuidFilter? Id { get; set; }
        public StringFilter? Name { get; set; }
        public BooleanFilter? IsActive { get; set; }
        public StringFilter? Domain { get; set; }
        public StringFilter? ButtonName { get; set; }
        public StringFilter? ButtonBackgroundColor { get; set; }
        public StringFilter? ButtonHoverBackgroundColor { get; set; }
        public StringFilter? ButtonBorderColor { get; set; }
        public StringFilter? ButtonTextColor { get; set; }
        public StringFilter? ClientId { get; set; }
        public EnumFilter<AuthenticationProvider.ProviderType>? ProviderType { get; set; }        
        public ReferencedEntityStringIdFilter? CreatedBy { get; set; }
        public DateFilter? CreatedDate { get; set; }
        public ReferencedEntityStringIdFilter? ModifiedBy { get; set; }
        public DateFilter? ModifiedDate { get; set; }
    }
}
