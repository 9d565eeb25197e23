/*
 * Declares a cancellable paged search of issue line items driven by a root filter.
 */
using Obverel.Domain.Models.Billing;
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.Repository.Billing;

public interface IIssueLineItemRepository
{
    Task<Paged<ViewIssueLineItem>> SearchAsync(IssueLineItemRootFilter filter, CancellationToken cancellationToken = default);
}
