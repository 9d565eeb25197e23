/*
 * Pairs the authentication provider field filter with provider sort options to form the root
 * filter type.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.OAuth
{
    public class AuthenticationProviderRootFilter : AdvancedRootFilter<AuthenticationProviderFilter, AuthenticationProviderSortOptions> {}
}
