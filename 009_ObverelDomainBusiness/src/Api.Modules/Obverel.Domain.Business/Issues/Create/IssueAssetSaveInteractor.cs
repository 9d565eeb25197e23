/*
 * Attaches assets to an issue once asset management is switched on and the issue type's form has
 * an asset field; if either check fails, it returns an empty response and saves nothing. SaveAsset
 * checks the requested asset ids by searching them in chunks under the initiating user's context,
 * and rejects the whole request if any chunk comes back short. If the ids pass, it saves them. If
 * the request has no ids, it saves the submitter's default assets, found under the submitter's
 * context instead. Any exception is logged and returned as a failure response instead of
 * propagating.
 */
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Business.Issues.Create.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Assets.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Create
{
    public class IssueAssetSaveInteractor : IIssueAssetSaveInteractor
    {
        private readonly ILogger<IssueAssetSaveInteractor> _logger;
        private readonly ICachedParametersRepository _parametersRepository;
        private readonly ICustomScreenRepository _issueFormRepository;
        private readonly IIssueAssetRepository _issueAssetRepository;
        private readonly IAssetRepository _assetRepository;
        private readonly IContextUserInteractor _contextUserInteractor;

        public IssueAssetSaveInteractor(
            ILogger<IssueAssetSaveInteractor> logger,
            ICachedParametersRepository parametersRepository,
            ICustomScreenRepository issueFormRepository,
            IIssueAssetRepository issueAssetRepository,
            IAssetRepository assetRepository,
            IContextUserInteractor contextUserInteractor
        )
        {
            _logger = logger;
            _parametersRepository = parametersRepository;
            _issueFormRepository = issueFormRepository;
            _issueAssetRepository = issueAssetRepository;
            _assetRepository = assetRepository;
            _contextUserInteractor = contextUserInteractor;
        }

        public async Task<ServiceLayerResponse> SaveAsset(
            IssueAssetSaveRequest request,
            IUserIds initiatingUser
        )
        {
            try
            {
                // The form lookup runs only when the parameter check passes, because || stops
                // evaluating once the first operand is true.
                if (
                    !await _parametersRepository.GetParameterValueAsBool(
                        Globals.ApplicationParameter.AssetManagementIsEnabled,
                        false
                    ) || !await DoesIssueFormContainAssetField(request.IssueTypeId)
                )
                {
                    _logger.LogTrace(
                        "Assets are not enabled for this issue: {issueNbr}",
                        request.IssueNumber
                    );
                    // This empty response looks the same as the one returned after a real save, so
                    // callers cannot tell a skipped save from a completed one.
                    return new ServiceLayerResponse();
                }

                // A null or empty id list produces no chunks and so is never treated as invalid,
                // which lets the request fall through to the submitter's defaults.
                if (await HasAnyInvalidAssets(request.AssetIIds, initiatingUser))
                {
                    _logger.LogTrace(
                        "Invalid assets found for issue {issueNbr}, ({assetIds})",
                        request.IssueNumber,
                        string.Join(",", request.AssetIIds)
                    );
                    // Validation is all-or-nothing: a single unmatched id leaves the issue without
                    // any of the requested assets.
                    return new ServiceLayerResponse().AddInfo<ValidationError>(
                        "Can not add all assets to issue"
                    );
                }

                // The ids returned here are saved as they are; default assets are not run through
                // HasAnyInvalidAssets.
                var assetIidsForIssues = await GetAssetsForIssue(request);
                await _issueAssetRepository.AddAssetsToIssue(request.IssueNumber, assetIidsForIssues);
                return new ServiceLayerResponse();
            }
            catch (Exception e)
            {
                _logger.LogError(
                    e,
                    "Error saving assets for issue {IssueNumber}",
                    request.IssueNumber
                );
                return new ServiceLayerResponse().AddInfo<Failure>("Error saving assets");
            }
        }

        /// <summary>
        /// Returns true on the first chunk whose search result is null or whose TotalItems differs
        /// from the chunk's count. For example, 250 ids form chunks of 100, 100 and 50; if the
        /// second search finds 99, the method returns true and the third chunk is never searched.
        /// </summary>
        private async Task<bool> HasAnyInvalidAssets(
            IEnumerable<int> assetIids,
            IUserIds initiatingUser
        )
        {
            var contextUser = await _contextUserInteractor.GetContextUserInfo(initiatingUser.Id);
            // PageSize below matches this chunk size, though the check reads TotalItems rather
            // than the number of items on the page.
            foreach (var chunk in assetIids?.ChunksOfSize(100) ?? Enumerable.Empty<IEnumerable<int>>())
            {
                var assetChunkList = chunk.ToList();
                var searchResults = await _assetRepository.Search(
                    new AdvancedRootFilter<AssetFilter, AssetSortOptions>
                    {
                        PageNumber = 1,
                        PageSize = 100,
                        Filter = new AssetFilter
                        {
                            Id = new IntFilter
                            {
                                Type = IntMatchType.IsInList,
                                Values = assetChunkList.ToList(),
                            },
                        },
                    },
                    contextUser
                );

                // Ids that don't exist and ids the search won't return for the initiating user's
                // context both lower TotalItems, and both count as invalid.
                if (searchResults == null || searchResults.TotalItems != assetChunkList.Count())
                {
                    return true;
                }
            }

            return false;
        }

        private async Task<IEnumerable<int>> GetAssetsForIssue(IssueAssetSaveRequest request)
        {
            // An empty list is treated the same as null, so an explicit empty selection still gets
            // the defaults.
            if (request.AssetIIds?.Any() == true)
            {
                return request.AssetIIds;
            }

            return await GetDefaultAssetsForUser(request.SubmitterId);
        }

        /// <summary>
        /// Only the first page of up to 100 matches is read, so at most 100 default assets are
        /// returned.
        /// </summary>
        private async Task<IEnumerable<int>> GetDefaultAssetsForUser(string submitterId)
        {
            var contextUser = await _contextUserInteractor.GetContextUserInfo(submitterId);
            var searchResults = await _assetRepository.Search(
                new AdvancedRootFilter<AssetFilter, AssetSortOptions>
                {
                    PageNumber = 1,
                    PageSize = 100,
                    Filter = BuildFilterForDefaultAsset(submitterId),
                },
                contextUser
            );

            // This line assumes Search returned a result; unlike HasAnyInvalidAssets, nothing here
            // checks for null.
            var defaultAssets = searchResults.Items.Select(i => i.Iid).ToList();
            _logger.LogTrace(
                "Found {count} default assets for user {userId}",
                defaultAssets.Count,
                submitterId
            );
            return defaultAssets;
        }

        /// <summary>
        /// An asset matches only when it is flagged as default and its assigned user id is in a
        /// list that holds just userId.
        /// </summary>
        private static AssetFilter BuildFilterForDefaultAsset(string userId)
        {
            return new AssetFilter
            {
                AssignedUser = new ReferencedEntityStringIdFilter
                {
                    Id = new StringFilter
                    {
                        Type = StringMatchType.IsInList,
                        Values = new List<string> { userId },
                    },
                },
                IsDefault = true,
            };
        }

        /// <summary>
        /// Looks up the single issue type and takes the first entry; when no entry comes back, the
        /// result is false, which counts as having no asset field.
        /// </summary>
        private async Task<bool> DoesIssueFormContainAssetField(int issueTypeId)
        {
            return (
                    await _issueFormRepository.GetFieldPresenceForIssueTypes(new[] { issueTypeId })
                ).FirstOrDefault()?.IsAssetPresent ?? false;
        }
    }
}
