/*
 * Runs the business operations for locations: a drop-down search, a paged filtered search,
 * creation and update. Each operation takes the same path: where it applies, it reads the cached
 * feature state to see whether locations are enabled, then asks the claims authorizer, then
 * validates the input, then calls the locations repository and wraps the outcome in a
 * service-layer response. Exceptions are not passed to callers; each method logs them and returns
 * a response that carries failure or error info instead. Create and Update write first, then read
 * the saved row back through the repository's Search by its Iid, so the returned view reflects the
 * stored data.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Locations.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Business.Users.Interfaces;
using Microsoft.Extensions.Logging;
using FluentValidation;

namespace Obverel.Domain.Business.Locations
{
    public class LocationsInteractor : ILocationsInteractor
    {
        #region Members

        private readonly ILocationsRepository _locationsRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILogger<LocationsInteractor> _logger;
        private readonly IValidator<CreateLocation> _createLocationValidator;
        private readonly IValidator<UpdateLocation> _updateLocationValidator;
        /// <summary>
        /// Read on every call to Search, Create and Update for the locations switch, and in Search
        /// also for the default page size; SearchDropDown does not consult it.
        /// </summary>
        private readonly ICachedParametersRepository _cachedParametersRepository;
        private readonly IValidator<LocationFilter> _locationFilterValidator;

        #endregion

        #region Constructors
        public LocationsInteractor(ILocationsRepository locationsRepository, IClaimsAuthorizer claimsAuthorizer,
            ILogger<LocationsInteractor> logger, IValidator<CreateLocation> createLocationValidator,
            IValidator<UpdateLocation> updateLocationValidator, ICachedParametersRepository cachedParametersRepository,
            IValidator<LocationFilter> locationFilterValidator)
        {
            _locationsRepository = locationsRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _logger = logger;
            _createLocationValidator = createLocationValidator;
            _updateLocationValidator = updateLocationValidator;
            _cachedParametersRepository = cachedParametersRepository;
            _locationFilterValidator = locationFilterValidator;
        }
        #endregion

        #region Business Layer Methods

        /// <summary>
        /// Lets the user in if they hold either the creator or the read-only search claim. The
        /// second claim is checked only when the first fails. Unlike the other methods, it ignores
        /// whether locations are enabled. The repository receives the caller's Id together with the
        /// query text.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<ViewLocation>>> SearchDropDown(IUserIds initiatingUser, string query)
        {
            try
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchLocationsAsCreator, initiatingUser);
                if (!isAuthorized)
                {
                    isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchLocationsAsReadOnly, initiatingUser);
                }
                if (isAuthorized)
                {
                    var response = new ServiceLayerResponse<IEnumerable<ViewLocation>>();
                    var locations = await _locationsRepository.SearchDropdown(initiatingUser.Id, query);
                    return response.SetData(locations);
                }
                // A denied user gets an Unauthorized info with no data set.
                return new ServiceLayerResponse<IEnumerable<ViewLocation>>().AddInfo<Models.Unauthorized>("User is not authorized to search Locations");
            }
            catch (Exception ex)
            {
                // Reported as Failure here, whereas Search, Create and Update report caught
                // exceptions as Error.
                LogAdapter.Error(_logger, "A problem occurred while trying to retrieve locations", ex);
                return new ServiceLayerResponse<IEnumerable<ViewLocation>>().AddInfo<Models.Failure>("A problem occurred while trying to retrieve locations");
            }
        }

        /// <summary>
        /// The feature check runs before authorization, so while locations are disabled every
        /// caller gets Conflict, including callers without the claims. Access needs either the
        /// watcher or the creator search claim.
        /// </summary>
        public async Task<PagedServiceLayerResponse<ViewLocation>> Search(LocationFilter filter, IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<ViewLocation>();
            try
            {
                var featureState = await _cachedParametersRepository.GetApplicationFeatureState();
                if (!featureState.IsLocationsEnabled)
                {
                    return response.AddInfo<Conflict>("Locations are disabled");
                }
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchLocationsAsWatcher, initiatingUser);
                if (!isAuthorized)
                {
                    isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchLocationsAsCreator, initiatingUser);
                }
                if (!isAuthorized)
                {
                    return response.AddInfo<Unauthorized>("You do not have permission to view Locations");
                }
                // Defaults are filled in before validation so the validator sees the final paging
                // values; the cached ListSize supplies the default page size.
                filter.SetDefaultPagingIfNeeded(featureState.ListSize);
                await response.AddValidationAsync(_locationFilterValidator, filter);
                if (response.HasErrors)
                {
                    return response;
                }
                var locationItems = await _locationsRepository.Search(filter);
                // The total comes from the repository's count, and the paging details come from
                // the filter as defaulted above, so a caller can compute the page count.
                return response.SetData(locationItems.Items)
                    .AddPagingInformation(locationItems.TotalItems, filter);
            }
            catch (Exception ex)
            {
                // The response built up to this point is kept, so any validation info added before
                // the exception is returned together with this Error.
                LogAdapter.Error(_logger, "A problem occurred while trying to view locations", ex);
                response.AddInfo<Error>("A problem occurred while trying to view locations");
            }
            return response;
        }

        /// <summary>
        /// If validation fails, the response holds only the validation messages and falls through
        /// to the final return without calling the repository.
        /// </summary>
        public async Task<ServiceLayerResponse<ViewLocation>> Create(CreateLocation location,IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<ViewLocation>();
            try
            {
                var featureState = await _cachedParametersRepository.GetApplicationFeatureState();
                if (!featureState.IsLocationsEnabled)
                {
                    return response.AddInfo<Conflict>("Locations are disabled");
                }
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.CreateLocation, initiatingUser);
                if (!isAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to create a Location");
                }

                await response.AddValidationAsync(_createLocationValidator,location);
                if (response.IsSuccess)
                {
                    // The repository returns the new row's Iid, which is then used as an EqualTo
                    // filter so the result comes back in the same ViewLocation shape that Search
                    // produces.
                    var iid = await _locationsRepository.Create(location, initiatingUser.Id);
                    var createLocation = await _locationsRepository.Search(new LocationFilter(){Iid=new(){Type=Models.Filters.FieldFilters.IntMatchType.EqualTo,Values=[iid]}});
                    // Single needs exactly one match. With zero or several matches it throws, and
                    // the catch below logs the exception and returns an Error response.
                    return response.SetData(createLocation.Items.Single()).AddInfo<Success>("Location Added");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, "A problem occurred while saving the Location", ex);
                response.AddInfo<Error>("A problem occurred while saving the Location");
            }
            return response;
        }

        public async Task<ServiceLayerResponse<ViewLocation>> Update(UpdateLocation updateLocation, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<ViewLocation>();
            try
            {
                var featureState = await _cachedParametersRepository.GetApplicationFeatureState();
                if (!featureState.IsLocationsEnabled)
                {
                    return response.AddInfo<Conflict>("Locations are disabled");
                }
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateLocation, initiatingUser);
                if (!isAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to update a Location");
                }
                await response.AddValidationAsync(_updateLocationValidator, updateLocation);
                // As in Create, a failed validation skips the write and returns the validation
                // messages at the end.
                if (response.IsSuccess)
                {
                    await _locationsRepository.Update(updateLocation, initiatingUser.Id);
                    var location = await _locationsRepository.Search(new LocationFilter()
                        { Iid = new() { Type = Models.Filters.FieldFilters.IntMatchType.EqualTo, Values = [updateLocation.Iid] } });
                    // First throws only when nothing matches, which the catch turns into an Error.
                    // If several rows match, the first one is returned.
                    return response.SetData(location.Items.First()).AddInfo<Success>("Location Updated");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, "A problem occurred while updating the Location", ex);
                response.AddInfo<Error>("A problem occurred while updating the Location");
            }
            return response;
        }

        #endregion


    }
}
