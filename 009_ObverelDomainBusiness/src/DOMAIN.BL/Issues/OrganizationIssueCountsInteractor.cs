/*
 * Returns how many open issues an organization has for a given user, wrapped in a
 * ServiceLayerResponse so that a failure comes back as a message instead of an exception.
 */
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues
{
    public class OrganizationIssueCountsInteractor(
        ILogger<OrganizationIssueCountsInteractor> logger,
        IIssueRepository issueRepository
    ) : IOrganizationIssueCountsInteractor
    {

        public async Task<ServiceLayerResponse<int>> GetCounts(string userId, int organizationId)
        {
            try
            {
                // Any exception thrown by the repository call, including one raised while awaiting
                // it, is caught below.
                var count = await issueRepository.GetCountOfOpenIssuesForOrganization(userId, organizationId);

                return new ServiceLayerResponse<int>(count);
            }
            catch (Exception ex)
            {
                // Passes the exception to the logger, then returns a response that carries the
                // same message, added as an Error entry, in place of a count.
                logger.Error(
                    "Encountered a problem while trying to get issue counts.",
                    ex
                );

                return new ServiceLayerResponse<int>()
                    .AddInfo<Error>("Encountered a problem while trying to get issue counts.");
            }
        }
    }
}
