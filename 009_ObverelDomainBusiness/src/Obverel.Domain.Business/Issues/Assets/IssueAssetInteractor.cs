/*
 * Serves paged asset searches linked to issues. Each search fills in default paging from the
 * PageListSize parameter and validates the filter. It then checks that the user may view the asset
 * list and may view the context issue. Finally it asks the repository for one page and puts the
 * items and the total count into the response. Problems are reported as info on the response
 * rather than thrown: Unauthorized, NotFound, validation messages, or Failure after a logged
 * exception. SearchAll accepts an optional issue and also passes the user's context group
 * information to the repository, while Search requires an issue.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Assets.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Assets.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Translation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Assets
{
	public class IssueAssetInteractor : IIssueAssetInteractor
	{
		private readonly IClaimsAuthorizer _claimsAuthorizer;
		private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
		private readonly IApplicationParameterInteractor _parameterInteractor;
		private readonly IIssueAssetRepository _issueAssetRepository;
		private readonly IContextUserInteractor _contextUserInteractor;

		private readonly IValidator<AdvancedRootFilter<AssetFilter, AssetSortOptions>>
			_assetRootFilterValidator;
		private readonly ILogger<IssueAssetInteractor> _logger;

		public IssueAssetInteractor(
			IClaimsAuthorizer claimsAuthorizer,
			IEntityClaimsAuthorizer entityClaimsAuthorizer,
			ILogger<IssueAssetInteractor> logger,
			IIssueAssetRepository issueAssetRepository,
			IValidator<AdvancedRootFilter<AssetFilter, AssetSortOptions>> assetRootFilterValidator,
			IApplicationParameterInteractor parameterInteractor,
			IContextUserInteractor contextUserInteractor)
		{
			// Only the two authorizers are null-checked; the other dependencies are stored as
			// given.
			_claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
			_entityClaimsAuthorizer = entityClaimsAuthorizer ??
				throw new ArgumentNullException(nameof(entityClaimsAuthorizer));
			_logger = logger;
			_issueAssetRepository = issueAssetRepository;
			_assetRootFilterValidator = assetRootFilterValidator;
			_parameterInteractor = parameterInteractor;
			_contextUserInteractor = contextUserInteractor;
		}

		/// <summary>
		/// When contextIssue is null, the issue access check is skipped and the repository receives
		/// null for the issue.
		/// </summary>
		public async Task<PagedServiceLayerResponse<ViewAsset>> SearchAll(
			AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter, IUserIds initiatingUser, int? contextIssue = null)
		{
			// The response starts with an empty list, so a response that fails validation carries
			// no data rather than null data.
			var response = new PagedServiceLayerResponse<ViewAsset>().SetData(new List<ViewAsset>().AsEnumerable());

			try
			{
				ValidateAdvancedRootAssetFilter(assetFilter, response);
				// If validation fails, none of the branches below run, and the method falls
				// through to return the response with its validation messages.
				if (response.IsSuccess)
				{
					if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.CanViewAssetList, initiatingUser))
					{
						return response.AddInfo<Unauthorized>("User is not authorized to search Assets.");
					}

					if (contextIssue.HasValue &&
						!await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.CanViewEntity,
							contextIssue.Value.ToString(), initiatingUser))
					{
						// A user who cannot view the context issue gets NotFound with an empty
						// message, and no repository call is made.
						return response.AddInfo<NotFound>(string.Empty);
					}

					// The caller's context user information is loaded by user id and passed to the
					// repository along with the filter.
					var userGroupInformation = await _contextUserInteractor.GetContextUserInfo(initiatingUser.Id);
					var pagedAssets = await _issueAssetRepository.SearchAll(assetFilter, userGroupInformation, contextIssue);

					return response.SetData(pagedAssets.Items).AddPagingInformation(pagedAssets.TotalItems, assetFilter);
				}
			}
			catch (Exception e)
			{
				LogAdapter.Error(_logger, e.Message, e);
				// A new response is returned, carrying only the Failure info; anything added to
				// the earlier response is dropped.
				return new PagedServiceLayerResponse<ViewAsset>()
					.AddInfo<Failure>("A problem occurred while searching for Assets.");
			}

			return response;
		}

		/// <summary>
		/// The issue is mandatory here, so the issue access check always runs, and the repository
		/// is not given the user's group information.
		/// </summary>
		public async Task<PagedServiceLayerResponse<ViewAsset>> Search(
			AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter,
			IUserIds initiatingUser,
			int contextIssue)
		{
			var response = new PagedServiceLayerResponse<ViewAsset>().SetData(new List<ViewAsset>().AsEnumerable());

			try
			{
				ValidateAdvancedRootAssetFilter(assetFilter, response);
				if (response.IsSuccess)
				{
					if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.CanViewAssetList, initiatingUser))
					{
						return response.AddInfo<Unauthorized>("User is not authorized to search Assets.");
					}

					if (!await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.CanViewEntity,
							contextIssue.ToString(), initiatingUser))
					{
						return response.AddInfo<NotFound>(string.Empty);
					}

					var pagedAssets = await _issueAssetRepository.Search(assetFilter, contextIssue);

					return response.SetData(pagedAssets.Items).AddPagingInformation(pagedAssets.TotalItems, assetFilter);
				}
			}
			catch (Exception e)
			{
				LogAdapter.Error(_logger, e.Message, e);
				return new PagedServiceLayerResponse<ViewAsset>()
					.AddInfo<Failure>("A problem occurred while searching for Assets.");
			}

			return response;
		}

		/// <summary>
		/// Default paging is filled in before validation, so the validator checks the filter with
		/// its paging values set. The validation results are added to the given response, and
		/// callers then read IsSuccess.
		/// </summary>
		private void ValidateAdvancedRootAssetFilter<T>(
			AdvancedRootFilter<AssetFilter, AssetSortOptions> assetRootFilter, T response)
			where T : ServiceLayerResponse<IEnumerable<ViewAsset>>
		{
			assetRootFilter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
			response.AddValidation(_assetRootFilterValidator, assetRootFilter);
		}
	}
}
