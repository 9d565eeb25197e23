/*
 * Joins ConfigurationItemFilter and ConfigurationItemSortOptions in AdvancedRootFilter and adds no
 * members.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.ConfigurationItems;

public class ConfigurationItemRootFilter : AdvancedRootFilter<ConfigurationItemFilter, ConfigurationItemSortOptions>
{
}
