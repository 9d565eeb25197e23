/*
 * Contract for finding organization ids for an email domain, either by configured Iem domain or by
 * matching name.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface IOrganizationRepository
{
    Task<IEnumerable<int>> GetOrganizationsWithIemDomain(string emailDomain);

    Task<IEnumerable<int>> GetOrganizationsWithMatchingName(string emailDomain);
}
