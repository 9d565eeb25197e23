/*
 * Date field condition whose Values start as an empty list rather than null.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters;

public class DateFilter : BaseFieldFilter<List<DateTime>, DateMatchType>
{
    public DateFilter()
    {
        Values = [];
    }
}
