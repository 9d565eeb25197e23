/*
 * Contract for adding users to an issue's distribution list, where the issue number may be null.
 */
using Obverel.Domain.DataAccess.Models.Legacy.Users;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IDistributionListInteractor
{
    Task UpdateDistributionListWithUsers(IList<IemUser> users, int? issueNbr);
}
