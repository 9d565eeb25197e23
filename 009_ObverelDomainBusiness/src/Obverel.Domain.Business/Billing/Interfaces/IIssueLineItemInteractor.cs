/*
 * Declares a paged, filtered search of issue line items for a user, and the cancellation token
 * defaults to none.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Billing;

namespace Obverel.Domain.Business.Billing.Interfaces;

public interface IIssueLineItemInteractor {
    Task<PagedServiceLayerResponse<ViewIssueLineItem>> Search(
        IssueLineItemRootFilter filter, IUserIds initiatingUser, CancellationToken cancellationToken = default);
}
