/*
 * Serves paged Asset searches for issue templates in two forms. SearchAll may be scoped to one
 * template and is scoped to the calling user's context. Search is always bound to one template.
 * Both follow the same steps: apply default paging and validate the filter, check the global
 * IssueTemplatesView claim, check the entity claim on the template, then query the repository and
 * copy its items and total count into the response. Any exception is logged and turned into a
 * Failure response.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.IssueTemplate.Assets.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.DataAccess.Repository.IssueTemplate.Assets.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Models.Visibility;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.IssueTemplate.Assets;

public class IssueTemplateAssetInteractor : IIssueTemplateAssetInteractor
{

    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IIssueTemplateAssetRepository _issueTemplateAssetRepository;
    private readonly IContextUserInteractor _contextUserInteractor;
    private readonly IValidator<Domain.Models.Filters.AdvancedRootFilter<AssetFilter, AssetSortOptions>> _assetRootFilterValidator;
    private readonly ILogger<IssueTemplateAssetInteractor> _logger;

    public IssueTemplateAssetInteractor(
        IClaimsAuthorizer claimsAuthorizer,
        IEntityClaimsAuthorizer entityClaimsAuthorizer,
        ILogger<IssueTemplateAssetInteractor> logger,
        IIssueTemplateAssetRepository issueTemplateAssetRepository,
        IValidator<Domain.Models.Filters.AdvancedRootFilter<AssetFilter, AssetSortOptions>> assetRootFilterValidator,
        IApplicationParameterInteractor parameterInteractor,
        IContextUserInteractor contextUserInteractor
    )
    {
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
        _entityClaimsAuthorizer = entityClaimsAuthorizer ?? throw new ArgumentNullException(nameof(entityClaimsAuthorizer));
        _logger = logger;
        _issueTemplateAssetRepository = issueTemplateAssetRepository;
        _assetRootFilterValidator = assetRootFilterValidator;
        _parameterInteractor = parameterInteractor;
        _contextUserInteractor = contextUserInteractor;
    }

    /// <summary>
    /// Search all Assets in a given IssueTemplate hierarchy.
    /// </summary>
    /// <param name="assetFilter">Search parameters.</param>
    /// <param name="issueTemplateId">The ID of the IssueTemplate to search within.</param>
    /// <returns>A PagedServiceLayerResponse of ViewAssets.</returns>
    public async Task<PagedServiceLayerResponse<ViewAsset>> SearchAll(
        Domain.Models.Filters.AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter,
        IUserIds initiatingUser,
        int? issueTemplateId = null
    )
    {
        // Starts with an empty list, so a response returned after a failed validation or a denied
        // check carries an empty collection.
        var response = new PagedServiceLayerResponse<ViewAsset>().SetData(new List<ViewAsset>());

        try
        {
            // This call changes assetFilter by writing paging defaults into it. The same filter
            // object later supplies the paging values passed to AddPagingInformation.
            ValidateAdvancedRootAssetFilter(assetFilter, response);

            // Validation failures mark the response as unsuccessful. In that case no authorization
            // or repository call runs, and control falls through to the final return.
            if (response.IsSuccess)
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueTemplatesView, initiatingUser))
                    return response.AddInfo<Unauthorized>("User is not authorized to search Assets.");

                // The entity check runs only when a template ID is given. With null, only the
                // global claim applies. A denied entity check reports NotFound rather than
                // Unauthorized.
                if (issueTemplateId.HasValue
                    && !await _entityClaimsAuthorizer.Authorize(
                        EntityType.IssueTemplate,
                        EntityClaim.IssueTemplatesView,
                        issueTemplateId.Value.ToString(),
                        initiatingUser
                    )
                )
                    return response.AddInfo<NotFound>();

                // The context user is passed into the repository search, which Search does not do;
                // Search scopes by template ID alone.
                ContextUser contextUser = await _contextUserInteractor.GetContextUserInfo(initiatingUser.Id);

                Paged<ViewAsset> paged = await _issueTemplateAssetRepository
                    .SearchAll(assetFilter, contextUser, issueTemplateId);

                return response
                    .SetData(paged.Items)
                    .AddPagingInformation(paged.TotalItems, assetFilter);
            }
        }
        catch (Exception e)
        {
            LogAdapter.Error(_logger, e.Message, e);
            // A fresh response is built here, so any validation messages or data gathered earlier
            // in the call are dropped.
            return new PagedServiceLayerResponse<ViewAsset>().AddInfo<Failure>("A problem occurred while searching for Assets.");
        }
        // Reached only when validation failed; the response then holds the validation messages and
        // the empty list.
        return response;
    }

    /// <summary>
    /// Search Assets linked directly to a specific IssueTemplate with paging and filtering.
    /// </summary>
    /// <param name="assetFilter">Search parameters.</param>
    /// <param name="contextIssueTemplateId">The ID of the IssueTemplate to search within.</param>
    /// <returns>A PagedServiceLayerResponse of ViewAssets.</returns>
    public async Task<PagedServiceLayerResponse<ViewAsset>> Search(
        Domain.Models.Filters.AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter,
        IUserIds initiatingUser,
        int contextIssueTemplateId
    )
    {
        var response = new PagedServiceLayerResponse<ViewAsset>().SetData(new List<ViewAsset>());

        try
        {
            ValidateAdvancedRootAssetFilter(assetFilter, response);

            if (response.IsSuccess)
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueTemplatesView, initiatingUser))
                    return response.AddInfo<Unauthorized>("User is not authorized to search Assets.");

                // Unlike SearchAll, the template ID is required here, so this entity check runs
                // whenever the global claim passes.
                if (!await _entityClaimsAuthorizer.Authorize(
                        EntityType.IssueTemplate,
                        EntityClaim.IssueTemplatesView,
                        contextIssueTemplateId.ToString(),
                        initiatingUser
                    )
                )
                    return response.AddInfo<NotFound>();

                Paged<ViewAsset> paged = await _issueTemplateAssetRepository.Search(assetFilter, contextIssueTemplateId);
                return response
                    .SetData(paged.Items)
                    .AddPagingInformation(paged.TotalItems, assetFilter);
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
    /// Generic over the response type so either search method can pass its own paged response. The
    /// constraint lets it work through the ServiceLayerResponse base.
    /// </summary>
    private void ValidateAdvancedRootAssetFilter<T>(Domain.Models.Filters.AdvancedRootFilter<AssetFilter, AssetSortOptions> assetRootFilter, T response) where T : ServiceLayerResponse<IEnumerable<ViewAsset>>
    {
        // Defaults must be applied before AddValidation, so the validator judges the same paging
        // values the repository later receives. The default page size comes from the PageListSize
        // application parameter.
        assetRootFilter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
        response.AddValidation(_assetRootFilterValidator, assetRootFilter);
    }
}
