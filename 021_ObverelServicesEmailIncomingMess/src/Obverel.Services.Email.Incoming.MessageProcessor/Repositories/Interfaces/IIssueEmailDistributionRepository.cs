/*
 * Contract for distribution list storage: the default subscriptions, a membership check that
 * accepts a null user or issue, and adding a user.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface IIssueEmailDistributionRepository
{
    Task<Subscriptions> GetDefault();

    Task<bool> IsUserAlreadyOnDistributionList(string? userId, int? issueNbr);

    Task AddUserToDistributionList(string userId, int? issueNbr);
}
