/*
 * Pairs a field Id with an optional typed filter on that field's value.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class OrganizationUdfFilter<TValue, TOptions> : IOrganizationUdfFilter
    {
        public int Id { get; set; }

        public BaseFieldFilter<TValue, TOptions>? Filter { get; set; }
    }
}
