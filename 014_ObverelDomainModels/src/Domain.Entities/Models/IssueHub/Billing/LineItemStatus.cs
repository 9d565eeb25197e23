/*
 * Line-item statuses use the explicit values 1 and 3, so the default value zero names no member.
 */
namespace Obverel.Domain.Models.Billing
{
    public enum LineItemStatus
    {
        Pending = 1,
        Invoiced = 3
    }
}
