/*
 * Sort directions; Ascending is 0, so the default value is Ascending.
 */
namespace Obverel.Domain.Models.Filters
{
    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1
    }
}
