/*
 * Serves application settings in several shapes: a flat string dictionary of labels and feature
 * flags, a typed public feature snapshot, license settings for authorized users, and site styles.
 * Every read comes from the label interactor, the license or the cached parameters repository, and
 * no method writes any state. Get and GetSiteStyles let exceptions propagate. GetPublic and
 * GetLicenseSettings instead turn them into an Error entry in a ServiceLayerResponse.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Labels.Interfaces;
using Obverel.Domain.Business.Settings.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Obverel.Domain.Business.Settings.Models;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.Settings;

public class SettingsInteractor : ISettingsInteractor
{
	private readonly ILabelInteractor _labelInteractor;
	/// <summary>
	/// Used only by GetLicenseSettings; the other methods log nothing.
	/// </summary>
	private readonly ILogger<SettingsInteractor> _logger;
	private readonly IClaimsAuthorizer _claimsAuthorizer;
	private readonly ICachedParametersRepository _cachedParametersRepository;
	private readonly IApplicationLicense _applicationLicense;

	public SettingsInteractor(
		ILogger<SettingsInteractor> logger,
		ILabelInteractor labelInteractor,
		ICachedParametersRepository cachedParametersRepository,
		IClaimsAuthorizer claimsAuthorizer,
		IApplicationLicense applicationLicense)
	{
		_logger = logger;
		_labelInteractor = labelInteractor;
		_cachedParametersRepository = cachedParametersRepository;
		_claimsAuthorizer = claimsAuthorizer;
		_applicationLicense = applicationLicense;
	}

	public async Task<IReadOnlyDictionary<string, string>> Get()
	{
		Dictionary<string, string> result = new Dictionary<string, string>();

		// Labels are copied first, so any later feature key with the same name as a label
		// overwrites that label.
		_labelInteractor.GetLabels().ToList().ForEach(entry => result[entry.Key] = entry.Value);

		ApplicationFeatureState featureState = await _cachedParametersRepository.GetApplicationFeatureState();

		// Booleans are stored as lowercase text: true gives "true" rather than "True".
		result["IsChatEnabled"] = ConvertBooleanToString(featureState.IsChatEnabled);
		// Missing chat and analytics ids become empty strings, while DateFormat is stored as read,
		// even when it is null.
		result["ChatWidgetId"] = featureState.ChatWidgetId ?? "";
		result["IsGoogleAnalyticsEnabled"] = ConvertBooleanToString(featureState.IsGoogleAnalyticsEnabled);
		result["GoogleAnalyticsTrackingId"] = featureState.GoogleAnalyticsTrackingId ?? "";
		result["IsCsrfEnabled"] = ConvertBooleanToString(featureState.IsCsrfEnabled);
		result["DateFormat"] = featureState.DateFormat;
		result["IsDeleteAllowedForPermittedUsers"] = ConvertBooleanToString(featureState.IsDeleteAllowedForPermittedUsers);
		result["IsQuickNotesEnabled"] = ConvertBooleanToString(featureState.IsQuickNotesEnabled);
		// The team-license flag comes from the license rather than the feature state, and
		// PublicFeatureState has no matching field.
		result["IsTeamLicense"] = ConvertBooleanToString(_applicationLicense.IsProductivityModelEnabled);

		return result;
	}

	public async Task<ServiceLayerResponse<PublicFeatureState>> GetPublic()
	{
		try
		{
			// Labels are read by fixed keys; if a lookup or the repository throws, the catch below
			// handles it.
			var labels = _labelInteractor.GetLabels();
			ApplicationFeatureState featureState = await _cachedParametersRepository.GetApplicationFeatureState();

			var response = new ServiceLayerResponse<PublicFeatureState>(new PublicFeatureState()
			{
				LabelIssue = labels["LabelIssue"],
				LabelIssuePlural = labels["LabelIssuePlural"],
				LabelSubject = labels["LabelSubject"],
				LabelIssueType = labels["LabelIssueType"],
				LabelIssueTypePlural = labels["LabelIssueTypePlural"],
				LabelOrganization =labels["LabelOrganization"],
				LabelOrganizationPlural = labels["LabelOrganizationPlural"],
				LabelKnowledgeBase = labels["LabelKnowledgeBase"],
				DateFormat = featureState.DateFormat,
				IsGoogleAnalyticsEnabled = featureState.IsGoogleAnalyticsEnabled,
				ChatWidgetId = featureState.ChatWidgetId,
				GoogleAnalyticsTrackingId = featureState.GoogleAnalyticsTrackingId,
				IsChatEnabled = featureState.IsChatEnabled,
				IsCsrfEnabled = featureState.IsCsrfEnabled,
				IsDeleteAllowedForPermittedUsers = featureState.IsDeleteAllowedForPermittedUsers,
				IsQuickNotesEnabled = featureState.IsQuickNotesEnabled,
				IsKnowledgeBaseEnabled = featureState.IsKnowledgeBaseEnabled,
				IsAttachmentsEnabled = featureState.IsAttachmentsEnabled,
				AttachmentsMaxSize = featureState.AttachmentsMaxSize,
				IsIncomingEmailEnabled = featureState.IsIncomingEmailEnabled
			} );
			return response;
		}
		catch
		{
			// Any exception becomes a generic Error response that carries no data, and nothing is
			// logged.
			return new ServiceLayerResponse<PublicFeatureState>().AddInfo<Error>("Application Error");
		}
	}

	public async Task<ServiceLayerResponse<LicenseSettings>> GetLicenseSettings(IUserIds initiatingUser)
	{
		try
		{
			// Authorization is checked before the cache is read, so a refused user gets only an
			// Unauthorized entry.
			bool authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.ManageLicenseSettings, initiatingUser);
			if (!authorized)
			{
				return new ServiceLayerResponse<LicenseSettings>()
					.AddInfo<Unauthorized>("User is not authorized to retrieve license setting.");
			}

			var featureState = await _cachedParametersRepository.GetApplicationFeatureState();
			return new ServiceLayerResponse<LicenseSettings>().SetData(new LicenseSettings
			{
				UseCheckForNewReleases = featureState.UseCheckForNewReleases,
				UseAutomaticLicenseUpdate = featureState.UseAutomaticLicenseUpdate
			});
		}
		catch (Exception ex)
		{
			// Unlike GetPublic, a failure here is logged with its exception before the Error
			// response is returned.
			LogAdapter.ErrorFormat(_logger,
				"A problem occurred while trying to retrieve license setting", ex);
			return new ServiceLayerResponse<LicenseSettings>()
				.AddInfo<Error>("A problem occurred while trying to retrieve license setting");
		}
	}

	public async Task<Dictionary<string, string>> GetSiteStyles()
	{
		// Asks for styles of owner type Site with a null owner id. There is no exception handling,
		// so repository errors reach the caller.
		return await _cachedParametersRepository.GetStyles(StyleOwnerType.Site, null);
	}

	private static string ConvertBooleanToString(bool value)
	{
		// bool.ToString gives "True" or "False", and lowering it with the invariant culture yields
		// "true" or "false" whatever the current culture is.
		return value.ToString().ToLowerInvariant();
	}
}
