/*
 * Marks the UDF filters that apply to locations; it adds no members.
 */
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Location
{
    public interface ILocationUdfFilter : IUdfFilter
    {
    }
}
