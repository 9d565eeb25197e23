/*
 * Lists the agents that count against the licence and inactivates chosen agents, each after a
 * claims check on the initiating user. Both methods check the same LicenseComplianceView claim and
 * delegate the data work to the user repository. Failures are logged and returned as a Failure
 * info instead of being thrown.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Licensing;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Licensing;

/// <summary>
/// Lists the agents that count against the licence and takes agents out of service, so that an installation
/// with more agents than licensed can be brought back into compliance.
/// </summary>
public class LicenseComplianceInteractor : ILicenseComplianceInteractor
{
    private const string _notAuthorized = "User is not authorized to manage license compliance";

    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IUserRepository _userRepository;
    private readonly ILogger<LicenseComplianceInteractor> _logger;

    public LicenseComplianceInteractor(IClaimsAuthorizer claimsAuthorizer, IUserRepository userRepository, ILogger<LicenseComplianceInteractor> logger)
    {
        _claimsAuthorizer = claimsAuthorizer;
        _userRepository = userRepository;
        _logger = logger;
    }

    public async Task<PagedServiceLayerResponse<AgentForCompliance>> GetAgentsForCompliance(AgentForComplianceFilter filter, IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<AgentForCompliance>();

        try
        {
            // Authorization comes first, so an unauthorized caller never reaches the repository
            // and gets a response with no data.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.LicenseComplianceView, initiatingUser))
            {
                return response.AddInfo<Unauthorized>(_notAuthorized);
            }

            var agents = await _userRepository.GetAgentsForLicenseCompliance(filter);
            // The repository returns one page plus the total count. The page becomes Data, and the
            // total together with the filter's paging drives the paging information.
            response.Data = agents.Items;
            return response.AddPagingInformation(agents.TotalItems, filter);
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while listing agents for license compliance", e);
            return response.AddInfo<Failure>("A problem occurred while listing agents for license compliance");
        }
    }

    public async Task<ServiceLayerResponse> InactivateAgentsForCompliance(IEnumerable<int> userNumbersToInactivate, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();

        try
        {
            // Inactivation is gated by the same view claim used for listing.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.LicenseComplianceView, initiatingUser))
            {
                return response.AddInfo<Unauthorized>(_notAuthorized);
            }

            // The initiating user's Id is passed along with the user numbers to inactivate.
            await _userRepository.InactivateAgentsForCompliance(userNumbersToInactivate, initiatingUser.Id);
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while inactivating agents for license compliance", e);
            // The response is not returned here, so the method always leaves through the single
            // return below, with or without this Failure info.
            response.AddInfo<Failure>("A problem occurred while inactivating agents for license compliance");
        }

        return response;
    }
}
