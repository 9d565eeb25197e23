/*
 * Narrows field presentation names by integer TableId, with FieldPresentationSortOptions as sort
 * keys.
 */
namespace Obverel.Domain.Models.AdminAuditing;

using Filters.FieldFilters;
using Filters;

public class FieldPresentationFilter : UnpagedFilterBase<FieldPresentationSortOptions>
{
    public IntFilter TableId { get; set; }
}
