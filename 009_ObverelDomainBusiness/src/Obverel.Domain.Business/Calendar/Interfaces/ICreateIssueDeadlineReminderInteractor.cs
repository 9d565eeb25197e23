/*
 * Declares creation of a deadline reminder from a request, on behalf of a user, with cancellation
 * support.
 */
using Obverel.Domain.Business.Calendar.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Calendar.Interfaces;

public interface ICreateIssueDeadlineReminderInteractor {
    Task<ServiceLayerResponse> Create(
        CreateDeadlineReminderRequest request, IUserIds user, CancellationToken cancellationToken);
}
