/*
 * Filters templates by numeric Iid or string Id, with TemplateSortFields for sorting.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Template;

public class TemplateFilter : FilterBase<TemplateSortFields>
{
    public IntFilter? Iid { get; set; }
    public StringFilter? Id { get; set; }
}
