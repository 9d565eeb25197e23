/*
 * Runs asset searches scoped to scheduled issues in a fixed sequence: default and validate the
 * filter, require the QueryListOfAssets claim, require the ScheduledIssue_QueryItem claim on the
 * referenced scheduled issue, then query the repository and attach paging metadata. SearchAll
 * treats the scheduled issue id as optional and also resolves the caller's context user for the
 * repository. Search requires the id and passes only the filter and id. Both methods convert any
 * exception into a logged Failure result.
 */
using FluentValidation;

using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.ScheduledIssue.Assets.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.DataAccess.Repository.ScheduledIssue.Assets.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Translation;

using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.ScheduledIssue.Assets;

public class ScheduledIssueAssetInteractor : IScheduledIssueAssetInteractor
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IScheduledIssueAssetRepository _scheduledIssueAssetRepository;
    private readonly IContextUserInteractor _contextUserInteractor;
    private readonly IValidator<AdvancedRootFilter<AssetFilter, AssetSortOptions>> _assetRootFilterValidator;
    private readonly ILogger<ScheduledIssueAssetInteractor> _logger;

    /// <summary>
    /// Null arguments are rejected only for the claims and entity authorizers; the rest are
    /// assigned as given and not checked.
    /// </summary>
    public ScheduledIssueAssetInteractor(
        IClaimsAuthorizer claimsAuthorizer,
        IEntityClaimsAuthorizer entityClaimsAuthorizer,
        ILogger<ScheduledIssueAssetInteractor> logger,
        IScheduledIssueAssetRepository scheduledIssueAssetRepository,
        IValidator<AdvancedRootFilter<AssetFilter, AssetSortOptions>> assetRootFilterValidator,
        IApplicationParameterInteractor parameterInteractor,
        IContextUserInteractor contextUserInteractor)
    {
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
        _entityClaimsAuthorizer = entityClaimsAuthorizer ?? throw new ArgumentNullException(nameof(entityClaimsAuthorizer));
        _logger = logger;
        _scheduledIssueAssetRepository = scheduledIssueAssetRepository;
        _assetRootFilterValidator = assetRootFilterValidator;
        _parameterInteractor = parameterInteractor;
        _contextUserInteractor = contextUserInteractor;
    }

    public async Task<PagedServiceLayerResponse<ViewAsset>> SearchAll(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter, IUserIds initiatingUser, int? scheduledIssueId = null)
    {
        // Seeding an empty sequence means the early return taken on failed validation still
        // carries data, just no items.
        var response = new PagedServiceLayerResponse<ViewAsset>().SetData(new List<ViewAsset>().AsEnumerable());

        try
        {
            // Validation runs before any authorization call, so an invalid filter is rejected
            // without consulting either authorizer.
            ValidateAdvancedRootAssetFilter(assetFilter, response);
            if (response.IsSuccess)
            {
                var isUserAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.QueryListOfAssets, initiatingUser);
                if (!isUserAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to search Assets.");
                }

                // When scheduledIssueId is null the || short-circuits, no entity-level check is
                // made, and null is passed on to the repository. A value such as 7 is authorized
                // as the string "7".
                var isDomainOfEntityAuthorized = !scheduledIssueId.HasValue || await _entityClaimsAuthorizer.Authorize(EntityType.ScheduledIssue, EntityClaim.ScheduledIssue_QueryItem, scheduledIssueId.Value.ToString(), initiatingUser);
                if (!isDomainOfEntityAuthorized)
                {
                    // A denied entity claim yields NotFound with an empty message rather than
                    // Unauthorized.
                    return response.AddInfo<NotFound>(string.Empty);
                }
                
                var contextUser = await _contextUserInteractor.GetContextUserInfo(initiatingUser.Id);
                
                var result = await _scheduledIssueAssetRepository.SearchAll(assetFilter, contextUser, scheduledIssueId);

                // Data and paging metadata come from the same repository result, with page
                // settings read from the filter as defaulted during validation.
                return response.SetData(result.Items).AddPagingInformation(result.TotalItems, assetFilter);
            }
        }
        catch (Exception e)
        {
            // The exception's own message is what gets logged; the caller sees only the generic
            // text below.
            LogAdapter.Error(_logger, e.Message, e);
            return new PagedServiceLayerResponse<ViewAsset>().AddInfo<Failure>("A problem occurred while searching for Assets.");
        }

        // Only the failed-validation path reaches here.
        return response;
    }

    public async Task<PagedServiceLayerResponse<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter, IUserIds initiatingUser, int contextScheduledIssueId)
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

                // Here the id is required, so the entity check always runs with the same
                // ScheduledIssue_QueryItem claim that SearchAll uses.
                var isDomainOfScheduledIssueAuthorized = await _entityClaimsAuthorizer.Authorize(EntityType.ScheduledIssue, EntityClaim.ScheduledIssue_QueryItem, contextScheduledIssueId.ToString(), initiatingUser);
                if (!isDomainOfScheduledIssueAuthorized)
                {
                    return response.AddInfo<NotFound>(string.Empty);
                }

                // No context user is resolved for this query; the repository receives just the
                // filter and the scheduled issue id.
                var results = await _scheduledIssueAssetRepository.Search(assetFilter, contextScheduledIssueId);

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

    /// <summary>
    /// Shared by both searches. It first applies default paging from the PageListSize application
    /// parameter where the filter needs it, then records the validator's outcome on the response,
    /// which the callers read through IsSuccess.
    /// </summary>
    private void ValidateAdvancedRootAssetFilter<T>(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetRootFilter, T response)
        where T : ServiceLayerResponse<IEnumerable<ViewAsset>>
    {
        assetRootFilter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

        response.AddValidation(_assetRootFilterValidator, assetRootFilter);
    }
}
