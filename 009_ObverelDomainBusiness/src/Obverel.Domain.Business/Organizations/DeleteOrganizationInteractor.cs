/*
 * Deletes an organization through the repository, passing the organization that becomes the new
 * primary one for its users and the id of the user making the change. On success the deleted
 * organization's id is returned as the response data; any exception is logged and turned into a
 * generic Failure entry.
 */
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Organizations
{
    public class DeleteOrganizationInteractor : IDeleteOrganizationInteractor
    {
        private readonly IOrganizationRepository _organizationRepository;
        private readonly ILogger<DeleteOrganizationInteractor> _logger;

        public DeleteOrganizationInteractor(
            ILogger<DeleteOrganizationInteractor> logger,
            IOrganizationRepository organizationRepository
            )
        {
            _logger = logger;
            _organizationRepository = organizationRepository;
        }

        public async Task<ServiceLayerResponse<int>> Delete(int targetOrganizationId, int usersNewPrimaryOrganizationId, string initiatingUser)
        {
            try
            {
                await _organizationRepository.Delete(targetOrganizationId, usersNewPrimaryOrganizationId, initiatingUser);
                // The data is the requested id echoed back, not a value produced by the
                // repository.
                return new ServiceLayerResponse<int>().SetData(targetOrganizationId);
            }
            catch (Exception ex)
            {
                _logger.Error("Something went wrong deleting an organization", ex);
                return new ServiceLayerResponse<int>()
                    .AddInfo<Failure>("Something went wrong.");
            }
        }
    }
}
