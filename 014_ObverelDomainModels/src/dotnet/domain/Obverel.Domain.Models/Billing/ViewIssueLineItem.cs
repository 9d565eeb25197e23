/*
 * Read model of one issue line item; CreatedBy and CreatedDate are non-nullable, while ModifiedBy
 * and ModifiedDate are nullable and may be absent.
 */
namespace Obverel.Domain.Models.Billing;

public class ViewIssueLineItem
{
    public int Id { get; set; }
    public int IssueNbr { get; set; }
    public ReferencedEntity<int, int> ProductService { get; set; }
    public int Quantity { get; set; }
    public LineItemStatus Status { get; set; }
    public string Comment { get; set; }
    public DateTime? LineItemDate { get; set; }
    public double? AdjustedRate { get; set; }

    public ReferencedEntity<string, int> CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public ReferencedEntity<string, int>? ModifiedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
