/*
 * Declares one call that returns the current count of existing agents.
 */
namespace Obverel.Domain.DataAccess.Repository;

public interface IAdfsUserLicensingRepository
{
    Task<int> GetExistingAgentCount();
}
