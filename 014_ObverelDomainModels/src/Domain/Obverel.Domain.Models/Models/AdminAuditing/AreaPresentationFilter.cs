/*
 * Narrows area presentation names by integer Id, with AreaPresentationSortOptions as sort keys.
 */
namespace Obverel.Domain.Models.AdminAuditing;

using Filters.FieldFilters;
using Filters;

public class AreaPresentationFilter : UnpagedFilterBase<AreaPresentationSortOptions>
{
    public IntFilter Id { get; set; }
}
