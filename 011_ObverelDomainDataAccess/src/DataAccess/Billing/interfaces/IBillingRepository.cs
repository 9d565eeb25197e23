/*
 * Declares billing reads keyed by issue number (its line items and invoice count), a product
 * service lookup by product id, and activation toggling.
 */
using Obverel.Domain.DataAccess.Models.Billing;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;

namespace Obverel.Domain.DataAccess.Repository.Billing.interfaces;

public interface IBillingRepository : IActivatable
{
    Task<IEnumerable<BillingLineItem>> GetLineItemsForIssue(int issueNbr);
    Task<int> GetInvoiceCountForIssue(int issueNbr);
    Task<BillingProductService> GetProductServiceById(int productId);
}
