/*
 * Puts claim checks in front of asset operations and returns their outcomes as service-layer
 * responses instead of letting exceptions escape. The audit summary and the asset search each
 * check one claim for the initiating user and then call a repository. The search first loads label
 * translations, fills in default paging and validates the filter, then resolves the context user
 * before querying. Exceptions are logged and turned into Failure info, and denied users get
 * Unauthorized info. The value-list permission check calls the same claims authorizer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.Assets.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.AssetManagement;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Assets
{
    public class AssetInteractor : IAssetInteractor
    {
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IAssetAuditRepository _assetAuditRepository;
        private readonly IApplicationParameterInteractor _parameterInteractor;
        private readonly ILogger<AssetInteractor> _logger;
        private readonly IAssetRepository _assetRepository;
        private readonly IValidator<AdvancedRootFilter<AssetFilter, AssetSortOptions>> _assetRootFilterValidator;
        private readonly IContextUserInteractor _contextUserInteractor;
        private readonly ILabelTranslator _labelTranslator;

        public AssetInteractor(IClaimsAuthorizer claimsAuthorizer, IAssetAuditRepository assetAuditRepository, ILogger<AssetInteractor> logger,
            IAssetRepository assetRepository, IValidator<AdvancedRootFilter<AssetFilter, AssetSortOptions>> assetRootFilterValidator, IApplicationParameterInteractor parameterInteractor, 
            IContextUserInteractor contextUserInteractor, ILabelTranslator labelTranslator)
        {
            // Only the authorizer and the audit repository are null-checked; the other
            // dependencies are stored as given.
            _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
            _assetAuditRepository = assetAuditRepository ?? throw new ArgumentNullException(nameof(assetAuditRepository));
            _logger = logger;
            _assetRepository = assetRepository;
            _assetRootFilterValidator = assetRootFilterValidator;
            _parameterInteractor = parameterInteractor;
            _contextUserInteractor = contextUserInteractor;
            _labelTranslator = labelTranslator;
        }

        /// <summary>
        /// Permission to add value lists is granted by the combined create/update/delete value
        /// lists claim.
        /// </summary>
        private async Task<bool> IsUserAuthorizedToAddValueLists(IUserIds user)
        {
            var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.CREATE_UPDATE_DELETE_VALUE_LISTS, user);
            return isAuthorized;
        }

        public async Task<bool> DoesUserHavePermissionToAddValueLists(IUserIds user)
        {
            var isAuthorized = await IsUserAuthorizedToAddValueLists(user);
            return isAuthorized;
        }

        public async Task<ServiceLayerResponse<AuditSummary>> GetAuditSummary(IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<AuditSummary>();
            try
            {
                // The summary needs the COUNT_ASSETS claim. A denied user gets a new response with
                // Unauthorized info, not the one created above.
                var userAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.COUNT_ASSETS, initiatingUser);
                if (!userAuthorized)
                    return new ServiceLayerResponse<AuditSummary>()
                        .AddInfo<Unauthorized>("User is not authorized to manage audits.");

                return await TryGetAuditSummary(response);
            }
            catch (Exception e)
            {
                // Any exception from authorization or the repository ends here, so callers get a
                // Failure response rather than an exception.
                _logger.Error(e.Message, e);
                return response.AddInfo<Failure>("A problem occurred while trying to retrieve audit summary.");
            }
        }

        private async Task<ServiceLayerResponse<AuditSummary>> TryGetAuditSummary(ServiceLayerResponse<AuditSummary> response)
        {
            // A null summary from the repository is reported as Failure. Otherwise the summary
            // becomes the response data.
            var auditSummary = await _assetAuditRepository.GetAuditSummary();
            if(auditSummary == null)
            {
                return response.AddInfo<Failure>("Unable to retrieve audit summary.");
            }

            return response.SetData(auditSummary);
        }

        public async Task<PagedServiceLayerResponse<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter, IUserIds initiatingUser)
        {
            // The response starts with an empty list, so one that fails validation still carries
            // non-null data.
            var response = new PagedServiceLayerResponse<ViewAsset>().SetData(new List<ViewAsset>());
            try
            {
                // Translations are loaded before any TranslateLabels call, including the calls in
                // the unauthorized and catch branches, so the plural asset label placeholder can
                // be resolved there.
                await _labelTranslator.SetupTranslations();
                // Validation runs before authorization. An invalid filter skips the claim check
                // and search, and the response is returned below with only its validation info.
                ValidateAdvancedRootAssetFilter(assetFilter, response);
                if (response.IsSuccess)
                {
                    var userAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.READ_ASSETS, initiatingUser);
                    if (!userAuthorized)
                        return response.AddInfo<Unauthorized>(
                            _labelTranslator.TranslateLabels("User is not authorized to search {custom.asset.label.plural}."));

                    // The repository search gets the context user info looked up by the initiating
                    // user's Id, not the raw user ids.
                    var contextUser = await _contextUserInteractor.GetContextUserInfo(initiatingUser.Id);
                    var searchResults = await _assetRepository.Search(assetFilter, contextUser);
                    
                    // The page of items replaces the empty list, and the repository's total count
                    // is combined with the filter's paging.
                    return response
                        .SetData(searchResults.Items)
                        .AddPagingInformation(searchResults.TotalItems, assetFilter);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
                // A new response is returned here, so validation info and the empty data list from
                // the original response are dropped.
                return new PagedServiceLayerResponse<ViewAsset>()
                    .AddInfo<Failure>(_labelTranslator.TranslateLabels("A problem occurred while searching for {custom.asset.label.plural}."));
            }

            return response;
        }

        private void ValidateAdvancedRootAssetFilter<T>(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetRootFilter, T response) where T : ServiceLayerResponse<IEnumerable<ViewAsset>>
        {
            // This changes the caller's filter. Default paging is applied before validation, so
            // the validator checks the filled-in values. The page size comes from the PageListSize
            // application parameter, with 0 as the fallback.
            assetRootFilter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0));
            // The validation results recorded here decide the IsSuccess value that Search checks
            // next.
            response.AddValidation(_assetRootFilterValidator, assetRootFilter);
        }
    }
}
