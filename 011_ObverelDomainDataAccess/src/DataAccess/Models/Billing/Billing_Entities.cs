/*
 * Billing records: a line item known only by LineItemID, and an id-and-name product or service.
 */
namespace Obverel.Domain.DataAccess.Models.Billing
{
    public class BillingLineItem
    {
        public int LineItemID { get; set; }
    }

    public class BillingProductService
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
