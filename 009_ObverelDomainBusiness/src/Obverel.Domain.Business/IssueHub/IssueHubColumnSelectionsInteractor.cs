/*
 * Builds the issue hub column list for a tab by loading the stored column selections from the
 * repository and filtering them. Columns whose governing application parameter is off are dropped.
 * In the user-scoped query, columns the user has no permission for are dropped as well. The
 * remaining columns are returned as copies with translated display names. Both read methods call
 * SetupTranslations before loading, and the filtering and renaming are deferred until the caller
 * enumerates the result. Saving a tab's selections needs system administrator rights, and for
 * custom tabs it then clears filters on columns that are no longer selected.
 */
using Obverel.Domain.Business.IssueHub.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Obverel.Domain.Models.IssueHub;
using Microsoft.Extensions.Logging;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.IssueHub
{
	public class IssueHubColumnSelectionsInteractor : IIssueHubColumnSelectionsInteractor
	{
		private readonly ILogger<IssueHubColumnSelectionsInteractor> _logger;
		private readonly IIssueHubColumnSelectionsRepository _issueHubColumnSelectionsRepository;
		private readonly IIssueHubTabs _issueHubTabs;
		private readonly IIssueHubFiltersInteractor _issueHubFiltersInteractor;
		private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
		private readonly IApplicationParameterInteractor _applicationParameterInteractor;

		private const string _repositoryExceptionLogMessage = "Could not access issueHubColumns database tables";
		private readonly ILabelTranslator _labelTranslator;

		/// <summary>
		/// Maps a non-UDF column to the application parameter that must be true for the column to
		/// appear. Five asset purchase and warranty columns share ShowAssetPurchaseInformation, and
		/// Location and RequestedByLocation share ShowLocation. A column missing from this map is
		/// never hidden by a parameter.
		/// </summary>
		private readonly Dictionary<IssueHubColumns, ApplicationParameter> _columnToParameterMapping = new Dictionary<IssueHubColumns, ApplicationParameter>
		{
			{ IssueHubColumns.Class, ApplicationParameter.ShowClass },
			{ IssueHubColumns.RequestedByLocation, ApplicationParameter.ShowLocation },
			{ IssueHubColumns.AssetInUseRate, ApplicationParameter.ShowAssetInUseRate },
			{ IssueHubColumns.AssetPurchaseCost, ApplicationParameter.ShowAssetPurchaseInformation },
			{ IssueHubColumns.AssetPurchaseDate, ApplicationParameter.ShowAssetPurchaseInformation },
			{ IssueHubColumns.AssetWarrantyNumber, ApplicationParameter.ShowAssetPurchaseInformation },
			{ IssueHubColumns.AssetWarrantyStartDate, ApplicationParameter.ShowAssetPurchaseInformation },
			{ IssueHubColumns.AssetWarrantyExpirationDate, ApplicationParameter.ShowAssetPurchaseInformation },
			{ IssueHubColumns.Urgency, ApplicationParameter.ShowUrgency },
			{ IssueHubColumns.AssetInUseUnit, ApplicationParameter.ShowAssetInUseUnits },
			{ IssueHubColumns.Cause, ApplicationParameter.ShowCause },
			{ IssueHubColumns.Location, ApplicationParameter.ShowLocation },
			{ IssueHubColumns.AssetStatus, ApplicationParameter.ShowAssetStatus },
			{ IssueHubColumns.RequestedByPhone, ApplicationParameter.ShowPhone },
			{ IssueHubColumns.RequestedByFax, ApplicationParameter.ShowFax },
			{ IssueHubColumns.RequestedByEmail, ApplicationParameter.ShowEmail },
			{ IssueHubColumns.RequestedByAuth, ApplicationParameter.ShowAuthorised },
			{ IssueHubColumns.RequestedByContact, ApplicationParameter.ShowRequestedBy },
			{ IssueHubColumns.CreatedBy, ApplicationParameter.ShowCreatedBy },
			{ IssueHubColumns.AssignedTo, ApplicationParameter.ShowAssignedTo }
		};

		/// <summary>
		/// Maps a non-UDF column to the user permission needed to see it in the user-scoped query.
		/// Category, Priority and Location all need EnableIssueClassification. Urgency is also in
		/// the parameter map, so it needs both its permission and ShowUrgency to be on.
		/// </summary>
		private readonly Dictionary<IssueHubColumns, UserPermissions> _columnToPermissionMapping = new Dictionary<IssueHubColumns, UserPermissions>
		{
			{ IssueHubColumns.Category, UserPermissions.EnableIssueClassification },
			{ IssueHubColumns.Urgency, UserPermissions.EnableUrgency },
			{ IssueHubColumns.Priority, UserPermissions.EnableIssueClassification },
			{ IssueHubColumns.Department, UserPermissions.EnableDepartment },
			{ IssueHubColumns.Location, UserPermissions.EnableIssueClassification },
			{ IssueHubColumns.AssetStatus, UserPermissions.EnableAssetStatus },
			{ IssueHubColumns.AssetVendor, UserPermissions.EnableVendor }
		};

		/// <summary>
		/// Every dependency except the logger is required, and a null one throws
		/// ArgumentNullException during construction.
		/// </summary>
		public IssueHubColumnSelectionsInteractor(
			ILogger<IssueHubColumnSelectionsInteractor> logger,
			IIssueHubColumnSelectionsRepository issueHubColumnSelectionsRepository,
			IIssueHubTabs issueHubTabs,
			IIssueHubFiltersInteractor issueHubFiltersInteractor,
			IApplicationLicenseInteractor applicationLicenseInteractor,
			IApplicationParameterInteractor applicationParameterInteractor,
			ILabelTranslator labelTranslator)
		{
			_logger = logger;
			_issueHubColumnSelectionsRepository =
				issueHubColumnSelectionsRepository ?? throw new ArgumentNullException(nameof(issueHubColumnSelectionsRepository));
			_issueHubTabs = issueHubTabs ?? throw new ArgumentNullException(nameof(issueHubTabs));
			_issueHubFiltersInteractor = issueHubFiltersInteractor ?? throw new ArgumentNullException(nameof(issueHubFiltersInteractor));
			_applicationLicenseInteractor = applicationLicenseInteractor ?? throw new ArgumentNullException(nameof(applicationLicenseInteractor));
			_applicationParameterInteractor = applicationParameterInteractor ?? throw new ArgumentNullException(nameof(applicationParameterInteractor));
			_labelTranslator = labelTranslator ?? throw new ArgumentNullException(nameof(labelTranslator));
		}

		/// <summary>
		/// A column is kept only if it passes both the user permission check and the feature
		/// parameter check; the survivors are sorted by Order and renamed. For example, a
		/// Department column needs EnableDepartment, and an AssetPurchaseDate column also needs
		/// ShowAssetPurchaseInformation to be true.
		/// </summary>
		public async Task<IEnumerable<IssueHubColumnSelection>> GetIssueHubColumnSelectionsForTabVisibleToUser(Guid tabId, string userId)
		{
			try
			{
				// Translations are prepared before any column is loaded, so that UpdateDisplayName
				// can translate when the result is enumerated.
				await _labelTranslator.SetupTranslations();
				var allIssueHubColumns = await _issueHubColumnSelectionsRepository.GetIssueHubColumnSelections(tabId);
				var allowedIssueHubColumns =
					allIssueHubColumns.Where(x => IsSelectionAllowedForUser(x, userId) && DoesSelectionHaveNeededFeatureEnabled(x))
						.OrderBy(x => x.Order)
						.Select(UpdateDisplayName);
				return allowedIssueHubColumns;
			}
			catch (Exception e)
			{
				// A failure in translation setup or in the repository read is logged and becomes
				// an empty result, so callers see no columns instead of an exception.
				LogAdapter.ErrorFormat(_logger, _repositoryExceptionLogMessage, e);
				return Enumerable.Empty<IssueHubColumnSelection>();
			}
		}

		/// <summary>
		/// Unlike the user-scoped query, this applies only the feature parameter check, with no
		/// permission check and no sorting, so columns keep the order the repository returns.
		/// </summary>
		public async Task<IEnumerable<IssueHubColumnSelection>> GetIssueHubColumnsForSelectedTab(Guid tabId)
		{
			try
			{
				await _labelTranslator.SetupTranslations();
				var allIssueHubColumns = await _issueHubColumnSelectionsRepository.GetIssueHubColumnSelections(tabId);
				var allowedIssueHubColumns = allIssueHubColumns.Where(DoesSelectionHaveNeededFeatureEnabled)
					.Select(UpdateDisplayName);
				return allowedIssueHubColumns;
			}
			catch (Exception e)
			{
				LogAdapter.ErrorFormat(_logger, _repositoryExceptionLogMessage, e);
				return new List<IssueHubColumnSelection>();
			}
		}

		/// <summary>
		/// Returns a new object and leaves the loaded one unchanged. The untranslated DisplayName
		/// becomes Name, and the translated text becomes DisplayName. Properties not assigned here
		/// are not copied from the source.
		/// </summary>
		private IssueHubColumnSelection UpdateDisplayName(IssueHubColumnSelection column)
		{
			var updatedColumn = new IssueHubColumnSelection
			{
				Name = column.DisplayName,
				DisplayName = _labelTranslator.TranslateLabels(column.DisplayName),
				Id = column.Id,
				Order = column.Order,
				IsSelected = column.IsSelected,
				IsUDF = column.IsUDF,
				IsPrivateUDF = column.IsPrivateUDF,
				IsRequired = column.IsRequired,
				UdfOrColumnId = column.UdfOrColumnId,
				UdfKeyId = column.UdfKeyId
			};
		
			return updatedColumn;
		}

		/// <summary>
		/// A caller who is not a system administrator gets UnauthorizedAccessException before
		/// anything is written. Filter removal runs only after the new selection has been saved.
		/// </summary>
		public async Task UpdateSelectedColumnsForTab(IEnumerable<SelectedIssueHubIssueColumnUpdate> columnsToUpdate, Guid tabId, string userId)
		{
			if (!_applicationLicenseInteractor.GetApplicationUserPermissionsForUserID(userId).IsSystemAdministrator)
			{
				throw new UnauthorizedAccessException();
			}

			await _issueHubColumnSelectionsRepository.UpdateSelectedColumns(columnsToUpdate, tabId, userId);

			if (await _issueHubTabs.IsCustomTab(tabId))
			{
				await _issueHubFiltersInteractor.RemoveFiltersFromUnselectedColumns(tabId, userId);
			}
		}

		/// <summary>
		/// A column counts as a private UDF only when both the IsUDF and IsPrivateUDF flags are
		/// set.
		/// </summary>
		private static bool IsPrivateUDF(IssueHubColumnSelection selection) => selection.IsUDF && selection.IsPrivateUDF;

		/// <summary>
		/// For a non-UDF column the permission comes from the permission map. For a UDF, only a
		/// private one needs CanEnablePrivateUDFDatasetAvailabilityForUser, and any other UDF is
		/// allowed.
		/// </summary>
		private bool IsSelectionAllowedForUser(IssueHubColumnSelection selection, string userId)
		{
			if (!selection.IsUDF)
			{
				// UdfOrColumnId is read as an IssueHubColumns value here; an id with no entry in
				// the map needs no permission.
				return _columnToPermissionMapping.TryGetValue((IssueHubColumns)selection.UdfOrColumnId, out var columnPermission)
					? _applicationLicenseInteractor.DoesUserHavePermission(userId, columnPermission)
					: true;
			}

			return IsPrivateUDF(selection) ? _applicationLicenseInteractor.DoesUserHavePermission(userId, UserPermissions.CanEnablePrivateUDFDatasetAvailabilityForUser) : true;
		}

		/// <summary>
		/// UDF columns always pass. A non-UDF column found in the parameter map is shown only when
		/// that parameter reads true, and a missing parameter defaults to false, which hides the
		/// column.
		/// </summary>
		private bool DoesSelectionHaveNeededFeatureEnabled(IssueHubColumnSelection selection)
		{
			if (selection.IsUDF)
			{
				return true;
			}

			return _columnToParameterMapping.TryGetValue((IssueHubColumns)selection.UdfOrColumnId, out var applicationParameter)
				? _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(applicationParameter, defaultValue: false)
				: true;
		}
	}
}
