/*
 * Handles paged asset-type searches for a user. Search checks the ASSET_TYPES_VIEW claim, sets
 * default paging on the filter from the PageListSize application parameter, validates the filter,
 * and queries the asset-type repository only if all of that succeeds. Any failure comes back as an
 * info entry on the response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Business.Assets.Type.Interfaces;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Types;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Assets.Type
{
    public class AssetTypeInteractor : IAssetTypeInteractor
    {
        private readonly ILogger<AssetTypeInteractor> _logger;
        private readonly IValidator<RootAssetTypeFilter> _rootAssetTypeFilterValidator;

        private readonly IClaimsAuthorizer _claimsAuthorizer;

        private readonly IAssetTypeRepository _assetTypeRepository;

        /// <summary>
        /// Read for the PageListSize value each time a filter is validated.
        /// </summary>
        private readonly IApplicationParameterInteractor _parameterInteractor;
        public AssetTypeInteractor(
            ILogger<AssetTypeInteractor> logger,
            IValidator<RootAssetTypeFilter> rootAssetTypeFilterValidator,
            IClaimsAuthorizer claimsAuthorizer,
            IAssetTypeRepository assetTypeRepository,
            IApplicationParameterInteractor parameterInteractor)
        {
            this._logger = logger;
            this._claimsAuthorizer = claimsAuthorizer;
            this._assetTypeRepository = assetTypeRepository;
            this._parameterInteractor = parameterInteractor;
            _rootAssetTypeFilterValidator = rootAssetTypeFilterValidator;
        }

        /// <summary>
        /// Generic over the response type, so any response deriving from ServiceLayerResponse of
        /// ViewAssetType sequences can collect the validation results; the filter is changed in
        /// place.
        /// </summary>
        private bool ValidateRootAssetTypeFilter<
            TResponse>(
                RootAssetTypeFilter rootFilter,
                TResponse response)
            where TResponse
            : ServiceLayerResponse<IEnumerable<ViewAssetType>>
        {
            // Paging is set before AddValidation, so the validator sees the filter as this call
            // leaves it.
            rootFilter
                .SetDefaultPagingIfNeeded(
                    _parameterInteractor
                        .GetApplicationParameterValueOrDefaultAsInt32(
                            "PageListSize"));

            // Validation results go onto the response, and the IsSuccess read below reflects them.
            response
                .AddValidation(
                    _rootAssetTypeFilterValidator,
                    rootFilter);

            return response.IsSuccess;
        }

        public async Task<PagedServiceLayerResponse<ViewAssetType>> Search(
            RootAssetTypeFilter rootFilter,
            IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<ViewAssetType>();

            try
            {
                // Authorization comes first: a denied user gets an Unauthorized entry, and the
                // method returns before the filter is touched or the repository is called.
                if (!await _claimsAuthorizer
                        .Authorize(
                            AuthorizationClaim.ASSET_TYPES_VIEW,
                            initiatingUser))
                {
                    return response
                        .AddInfo<Unauthorized>(
                            "User is not authorized to view Asset Types");
                }

                // The returned flag is ignored; the check below reads the same IsSuccess value
                // from the response.
                ValidateRootAssetTypeFilter(rootFilter, response);

                if (!response.IsSuccess)
                {
                    return response;
                }

                // Reached only with an authorized user and a filter that passed validation.
                var assetTypes = await _assetTypeRepository
                    .Search(rootFilter);

                return response
                    .SetData(assetTypes);

            }
            catch (Exception e)
            {
                // An exception from any step above ends here: it is logged, and the caller gets
                // the response with an Error entry instead of a thrown error.
                _logger.Error("A problem occurred while viewing Asset Types", e);

                response
                    .AddInfo<Error>("A problem occurred while viewing Asset Types");
            }

            return response;
        }
    }

}
