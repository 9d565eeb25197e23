/*
 * Lists the line item fields a sort can use; Id is 0 and the rest count up.
 */
namespace Obverel.Domain.Models.Billing;

public enum IssueLineItemSortOptions
{
    Id,
    IssueNbr,
    ProductService,
    Quantity,
    Status,
    Comment,
    LineItemDate,
    AdjustedRate,
    CreatedBy,
    CreatedDate,
    ModifiedBy,
    ModifiedDate
}
