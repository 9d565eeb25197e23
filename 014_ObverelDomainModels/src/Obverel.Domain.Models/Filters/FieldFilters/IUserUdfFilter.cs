/*
 * Marker for user-defined field filters on users; typed by UserFilter.Udfs.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public interface IUserUdfFilter : IUdfFilter
    {
    }
}
