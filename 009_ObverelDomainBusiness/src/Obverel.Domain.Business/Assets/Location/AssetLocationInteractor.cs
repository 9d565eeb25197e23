/*
 * Serves paged searches of asset locations for a given user. Search checks the
 * ASSET_LOCATIONS_VIEW claim, fills default paging into the filter from the PageListSize
 * application parameter, runs the injected filter validator, and only then queries the repository.
 * Denial, validation failure and exceptions are all reported through the returned response object
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Business.Assets.Location.Interfaces;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Locations;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Assets.Location
{
    public class AssetLocationInteractor : IAssetLocationInteractor
    {
        private readonly ILogger<AssetLocationInteractor> _logger;
        private readonly IValidator<RootAssetLocationFilter> _rootAssetLocationFilterValidator;

        private readonly IClaimsAuthorizer _claimsAuthorizer;

        private readonly IAssetLocationRepository _assetLocationRepository;

        /// <summary>
        /// Source of the PageListSize application parameter, which is used as the default page
        /// size.
        /// </summary>
        private readonly IApplicationParameterInteractor _parameterInteractor;
        public AssetLocationInteractor(
            ILogger<AssetLocationInteractor> logger,
            IValidator<RootAssetLocationFilter> rootAssetLocationFilterValidator,
            IClaimsAuthorizer claimsAuthorizer,
            IAssetLocationRepository assetLocationRepository,
            IApplicationParameterInteractor parameterInteractor)
        {
            this._logger = logger;
            this._claimsAuthorizer = claimsAuthorizer;
            this._assetLocationRepository = assetLocationRepository;
            this._parameterInteractor = parameterInteractor;
            _rootAssetLocationFilterValidator = rootAssetLocationFilterValidator;
        }

        /// <summary>
        /// Changes both arguments: paging defaults are written into the filter first, then
        /// validation results are added to the response, and the response's IsSuccess is returned.
        /// </summary>
        private bool ValidateRootAssetLocationFilter<T>(
            RootAssetLocationFilter rootAssetLocationFilter,
            T response
        ) where T : ServiceLayerResponse<IEnumerable<ViewAssetLocation>>
        {
            // Runs before validation, so the validator checks the filter with paging as this call
            // leaves it.
            rootAssetLocationFilter
                .SetDefaultPagingIfNeeded(
                    _parameterInteractor
                        .GetApplicationParameterValueOrDefaultAsInt32(
                            "PageListSize"));

            response
                .AddValidation(
                    _rootAssetLocationFilterValidator,
                    rootAssetLocationFilter);

            return response.IsSuccess;

        }

        /// <summary>
        /// The steps run in a fixed order, so an unauthorized user never triggers validation or a
        /// repository query, and an invalid filter never reaches the repository.
        /// </summary>
        public async Task<PagedServiceLayerResponse<ViewAssetLocation>> Search(
            RootAssetLocationFilter rootFilter,
            IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<ViewAssetLocation>();

            try
            {
                if (!await _claimsAuthorizer
                        .Authorize(
                            AuthorizationClaim.ASSET_LOCATIONS_VIEW,
                            initiatingUser))
                {
                    return response
                        .AddInfo<Unauthorized>(
                            "User is not authorized to view Asset Locations");
                }

                // The boolean result is not used here; the response's own IsSuccess is checked
                // next instead.
                ValidateRootAssetLocationFilter(rootFilter, response);

                if (!response.IsSuccess)
                {
                    return response;
                }

                var assetLocations = await _assetLocationRepository
                    .Search(rootFilter);

                return response
                    .SetData(assetLocations);

            }
            catch (Exception e)
            {
                // Any exception from authorization, validation or the search is logged with its
                // details and turned into an Error entry, so callers receive a response instead of
                // an exception.
                _logger.Error("A problem occurred while viewing Asset Locations", e);

                response
                    .AddInfo<Error>("A problem occurred while viewing Asset Locations");
            }

            return response;
        }
    }
}
