/*
 * Search criteria for issue line items, one nullable field filter per ViewIssueLineItem property
 * of the same name, with each filter type chosen to fit that property's type.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Billing;

public class IssueLineItemFilter : AdvancedFilter<IssueLineItemFilter>
{
    public IntFilter? Id { get; set; }

    public IntFilter? IssueNbr { get; set; }

    /// <summary>
    /// ProductService takes the int-id filter, while CreatedBy and ModifiedBy take the string-id
    /// one, in line with the first type argument of their ReferencedEntity in ViewIssueLineItem.
    /// </summary>
    public ReferencedEntityIntIdFilter? ProductService { get; set; }

    public IntFilter? Quantity { get; set; }

    public EnumFilter<LineItemStatus>? Status { get; set; }

    public StringFilter? Comment { get; set; }

    public DateFilter? LineItemDate { get; set; }

    public FloatFilter? AdjustedRate { get; set; }

    public ReferencedEntityStringIdFilter? CreatedBy { get; set; }

    public DateFilter? CreatedDate { get; set; }

    public ReferencedEntityStringIdFilter? ModifiedBy { get; set; }

    public DateFilter? ModifiedDate { get; set; }
}
