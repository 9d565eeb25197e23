/*
 * A field Id plus an optional typed filter, usable as a user, organization or location Udf filter
 * through its three interfaces.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class UdfFilter<TValue, TOptions> : IUserUdfFilter, IOrganizationUdfFilter, Location.ILocationUdfFilter {
        public int Id { get; set; }
        
        public BaseFieldFilter<TValue, TOptions>? Filter { get; set; }
    }
}
