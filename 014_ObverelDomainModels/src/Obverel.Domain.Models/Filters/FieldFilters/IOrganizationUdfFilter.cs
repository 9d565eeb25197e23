/*
 * Marker for user-defined field filters on organizations; adds no members.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public interface IOrganizationUdfFilter : IUdfFilter
    {
    }
}
