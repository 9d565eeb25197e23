/*
 * Runs asset searches tied to saved searches or to an issue, with a fixed order of checks. The
 * filter's paging is defaulted and the filter validated, then the user must hold the
 * QueryListOfAssets claim, then the referenced entity is checked with an entity-level claim, and
 * only then is the repository queried. SearchAll takes an optional saved search id and passes the
 * caller's context user to the repository, while Search requires an issue id and checks IssueView
 * on that issue. Exceptions are logged with their own message and reported as a Failure response.
 */
using FluentValidation;

using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.SavedSearch.Assets.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.DataAccess.Repository.SavedSearch.Assets.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Translation;

using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.SavedSearch.Assets;

public class SavedSearchAssetInteractor : ISavedSearchAssetInteractor
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly ISavedSearchAssetRepository _savedSearchAssetRepository;
    private readonly IContextUserInteractor _contextUserInteractor;
    private readonly IValidator<AdvancedRootFilter<AssetFilter, AssetSortOptions>> _assetRootFilterValidator;
    private readonly ILogger<SavedSearchAssetInteractor> _logger;

    /// <summary>
    /// Only the two authorizers are checked for null here; the other dependencies are stored as
    /// given.
    /// </summary>
    public SavedSearchAssetInteractor(
        IClaimsAuthorizer claimsAuthorizer,
        IEntityClaimsAuthorizer entityClaimsAuthorizer,
        ILogger<SavedSearchAssetInteractor> logger,
        ISavedSearchAssetRepository savedSearchAssetRepository,
        IValidator<AdvancedRootFilter<AssetFilter, AssetSortOptions>> assetRootFilterValidator,
        IApplicationParameterInteractor parameterInteractor,
        IContextUserInteractor contextUserInteractor)
    {
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
        _entityClaimsAuthorizer = entityClaimsAuthorizer ?? throw new ArgumentNullException(nameof(entityClaimsAuthorizer));
        _logger = logger;
        _savedSearchAssetRepository = savedSearchAssetRepository;
        _assetRootFilterValidator = assetRootFilterValidator;
        _parameterInteractor = parameterInteractor;
        _contextUserInteractor = contextUserInteractor;
    }

    public async Task<PagedServiceLayerResponse<ViewAsset>> SearchAll(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter, IUserIds initiatingUser, int? savedSearchIid = null)
    {
        // Starting with an empty sequence means the validation-failure result still carries data,
        // just no assets.
        var response = new PagedServiceLayerResponse<ViewAsset>().SetData(new List<ViewAsset>().AsEnumerable());

        try
        {
            ValidateAdvancedRootAssetFilter(assetFilter, response);
            if (response.IsSuccess)
            {
                var isUserAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.QueryListOfAssets, initiatingUser);
                if (!isUserAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to search Assets.");
                }

                // With no saved search id the || short-circuits and the entity authorizer is never
                // called. With an id such as 42, the check runs against the string "42".
                var isDomainOfEntityAuthorized = !savedSearchIid.HasValue || await _entityClaimsAuthorizer.Authorize(EntityType.SavedSearch, EntityClaim.SavedSearch_QueryItem, savedSearchIid.Value.ToString(), initiatingUser);
                if (!isDomainOfEntityAuthorized)
                {
                    // A failed entity check is reported as NotFound with an empty message, unlike
                    // the Unauthorized result of the claim check above.
                    return response.AddInfo<NotFound>(string.Empty);
                }
                
                // The context user is looked up by the initiating user's id and handed to the
                // repository along with the filter and the optional saved search id.
                var contextUser = await _contextUserInteractor.GetContextUserInfo(initiatingUser.Id);
                
                var result = await _savedSearchAssetRepository.SearchAll(assetFilter, contextUser, savedSearchIid);

                return response.SetData(result.Items).AddPagingInformation(result.TotalItems, assetFilter);
            }
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, e.Message, e);
            // The failure response is created fresh, so it holds only the Failure info and not the
            // empty data set at the start.
            return new PagedServiceLayerResponse<ViewAsset>().AddInfo<Failure>("A problem occurred while searching for Assets.");
        }

        // Reached only when validation fails, returning the validation messages with the empty
        // data.
        return response;
    }

    public async Task<PagedServiceLayerResponse<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter, IUserIds initiatingUser, int contextIssue)
    {
        var response = new PagedServiceLayerResponse<ViewAsset>().SetData(new List<ViewAsset>().AsEnumerable());

        try
        {
            ValidateAdvancedRootAssetFilter(assetFilter, response);
            if (response.IsSuccess)
            {
                var isUserAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.QueryListOfAssets, initiatingUser);
                if (!isUserAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to search Assets.");
                }

                // Unlike SearchAll, the issue id is mandatory and this check is always made, using
                // the IssueView claim on the Issue entity. No context user is fetched on this
                // path.
                var isDomainOfIssueAuthorized = await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.IssueView, contextIssue.ToString(), initiatingUser);
                if (!isDomainOfIssueAuthorized)
                {
                    return response.AddInfo<NotFound>(string.Empty);
                }

                var results = await _savedSearchAssetRepository.Search(assetFilter, contextIssue);

                return response.SetData(results.Items).AddPagingInformation(results.TotalItems, assetFilter);
            }
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, e.Message, e);
            return new PagedServiceLayerResponse<ViewAsset>().AddInfo<Failure>("A problem occurred while searching for Assets.");
        }

        return response;
    }

    private void ValidateAdvancedRootAssetFilter<T>(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetRootFilter, T response)
        where T : ServiceLayerResponse<IEnumerable<ViewAsset>>
    {
        // The filter is mutated before it is validated, so the validator and the later paging
        // calculation both see the page settings as defaulted from the PageListSize application
        // parameter when needed.
        assetRootFilter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

        response.AddValidation(_assetRootFilterValidator, assetRootFilter);
    }
}
