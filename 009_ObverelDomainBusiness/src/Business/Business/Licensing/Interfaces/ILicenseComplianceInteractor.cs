using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Licensing;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface ILicenseComplianceInteractor
{
    /// <summary>
    /// Gets a paginated list of users in the Agent license group for license compliance management.
    /// Returns users in the Agent and AgentImport groups only, excluding EndUsers.
    /// </summary>
    Task<PagedServiceLayerResponse<AgentForCompliance>> GetAgentsForCompliance(
        AgentForComplianceFilter filter,
        IUserIds initiatingUser);

    /// <summary>
    /// Marks the specified agents as no-longer-in-service (NLIS) and assigns them to the NoLongerInServiceAgent group.
    /// </summary>
    Task<ServiceLayerResponse> InactivateAgentsForCompliance(
        IEnumerable<int> userNumbersToInactivate,
        IUserIds initiatingUser);
}
