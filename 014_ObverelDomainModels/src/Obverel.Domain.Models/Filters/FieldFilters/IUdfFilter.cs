/*
 * Contract for filters identified by a settable integer Id, its only member.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public interface IUdfFilter
    {
        int Id { get; set; }
    }
}
