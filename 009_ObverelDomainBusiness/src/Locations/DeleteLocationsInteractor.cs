/*
 * Deletes a location by id on behalf of a user after checking the location-delete claim, and
 * reports the outcome in a ServiceLayerResponse: the id on success, an Unauthorized info when the
 * check fails, or a logged Failure info when anything throws.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Locations.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Locations
{
    public class DeleteLocationsInteractor : IDeleteLocationsInteractor
    {
        private readonly ILocationsRepository _locationsRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILogger<DeleteLocationsInteractor> _logger;

        public DeleteLocationsInteractor(
            ILocationsRepository locationsRepository,
            IClaimsAuthorizer claimsAuthorizer,
            ILogger<DeleteLocationsInteractor> logger)
        {
            _locationsRepository = locationsRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _logger = logger;
        }

        public async Task<ServiceLayerResponse<int>> Delete(int iid, string initiatingUserId)
        {
            try
            {
                // The claim is checked first, so an unauthorized user never reaches the
                // repository.
                if (!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.LocationDelete, initiatingUserId))
                {
                    return new ServiceLayerResponse<int>().AddInfo<Unauthorized>("User is not authorized to delete a Location");
                }
                await _locationsRepository.Delete(iid, initiatingUserId);
                // The returned data is the id passed in, not a value read back after deleting.
                return new ServiceLayerResponse<int>().SetData(iid);
            }
            catch (Exception ex)
            {
                // Exceptions from both the claim check and the repository land here and are not
                // rethrown.
                LogAdapter.Error(_logger, "Something went wrong deleting a location", ex);
                return new ServiceLayerResponse<int>().AddInfo<Failure>("Something went wrong.");
            }
        }
    }
}
