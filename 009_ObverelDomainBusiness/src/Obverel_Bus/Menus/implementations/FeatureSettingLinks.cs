/*
 * Maps an authorization claim to the relative address of the admin settings page, plus the anchor
 * within it, where the matching feature is configured. The mapping is a fixed switch expression.
 * Only the notifications claim reads an application parameter, through the injected interactor,
 * each time it is resolved. Every other claim gives a constant address.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Menus.interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Models.Authorization;

namespace Obverel.Domain.Business.Menus
{
    public class FeatureSettingLinks : IFeatureSettingLinks
    {
        private readonly IApplicationParameterInteractor _parameterInteractor;

        /// <summary>
        /// The interactor is used only when resolving MODIFY_NOTIFICATIONS.
        /// </summary>
        public FeatureSettingLinks(IApplicationParameterInteractor parameterInteractor)
        {
            _parameterInteractor = parameterInteractor;
        }

        /// <summary>
        /// Several claims share one target. The outgoing-email, reminder and subscriber claims all
        /// give Admin_ParamEmail.asp. Internal notes and auditing share the auditing anchor, and
        /// SLA and time-tracking groups share the service-level-agreement anchor. Any claim not
        /// listed falls to the discard arm and gives an empty string, so an empty result means the
        /// claim has no settings link.
        /// </summary>
        public string GetSettingLinkForClaim(AuthorizationClaim claim)
        {
            // For MODIFY_NOTIFICATIONS, the SimplifiedEmail parameter picks the target. True gives
            // the administration-menu anchor on Admin_ParamOptional.asp. False, or the false
            // default passed here, gives Admin_ParamEmail.asp.
            return claim switch
            {
                AuthorizationClaim.MODIFY_BILLING or AuthorizationClaim.MODIFY_PERSON_BILLING => "Admin_ParamFeatures.asp#featuresettings_billing",
                AuthorizationClaim.MODIFY_AUDITING => "Admin_ParamFeatures.asp#featuresettings_auditing",
                AuthorizationClaim.MODIFY_MOBILE => "Admin_ParamFeatures.asp#featuresettings_mobile",
                AuthorizationClaim.MODIFY_LOCATIONS => "Admin_ParamFeatures.asp#featuresettings_locationsregions",
                AuthorizationClaim.MODIFY_DEPARTMENT => "Admin_ParamFeatures.asp#featuresettings_departments",
                AuthorizationClaim.MODIFY_TIME_ACCOUNTS => "Admin_ParamFeatures.asp#featuresettings_classes",
                AuthorizationClaim.MODIFY_OUTGOING_EMAIL or AuthorizationClaim.MODIFY_REMINDERS or AuthorizationClaim.MODIFY_SUBSCRIBERS => "Admin_ParamEmail.asp",
                AuthorizationClaim.MODIFY_MAILING_LIST => "Admin_ParamFeatures.asp#featuresettings_incomingemail",
                AuthorizationClaim.MODIFY_INTERNAL_NOTES => "Admin_ParamFeatures.asp#featuresettings_auditing",
                AuthorizationClaim.MODIFY_SURVEY => "Admin_ParamFeatures.asp#featuresettings_surveys",
                AuthorizationClaim.MODIFY_TIME_TRACKING_GROUP => "Admin_ParamFeatures.asp#featuresettings_servicelevelagreements",
                AuthorizationClaim.MODIFY_ADMINISTRATIVE_MENU => "Admin_ParamOptional.asp#featuresettings_administrationmenu",
                AuthorizationClaim.MODIFY_PROJECT_MANAGEMENT => "Admin_ParamFeatures.asp#featuresettings_projects",
                AuthorizationClaim.MODIFY_CALENDAR => "Admin_ParamFeatures.asp#featuresettings_calendar",
                AuthorizationClaim.MODIFY_KB => "Admin_ParamFeatures.asp#featuresettings_knowledgebase",
                AuthorizationClaim.MODIFY_USER_APPLICATION_PARAMS or AuthorizationClaim.MODIFY_USER_PARAMETER => "Admin_ParamOptional.asp#featuresettings_administrationmenu",
                AuthorizationClaim.MODIFY_FIELD or AuthorizationClaim.MODIFY_CLASSIFICATION or AuthorizationClaim.MODIFY_TABLE_DRIVEN_VOCAB => "Admin_ParamOptional.asp#featuresettings_tabledriven",
                AuthorizationClaim.MODIFY_SPECIAL_FUNCTION_TABLE => "Admin_ParamOptional.asp#featuresettings_specialfunctiontable",
                AuthorizationClaim.MODIFY_SECURITY_GROUPS or AuthorizationClaim.MODIFY_GENERIC_USERS or AuthorizationClaim.MODIFY_USER_GROUPS => "Admin_ParamFeatures.asp#featuresettings_identitymanagement",
                AuthorizationClaim.MODIFY_ASSET or
                    AuthorizationClaim.MODIFY_ASSET_WORKORDERS or
                    AuthorizationClaim.MODIFY_ASSET_CUSTOMIZE or
                    AuthorizationClaim.MODIFY_ASSET_TYPES or
                    AuthorizationClaim.MODIFY_ASSET_KB or
                    AuthorizationClaim.MODIFY_ASSET_AUTOCLOSE or
                    AuthorizationClaim.MODIFY_ASSET_HISTORY or
                    AuthorizationClaim.ASSET_WORKORDER_APPROVAL or
                    AuthorizationClaim.MODIFY_ASSET_PROJECTS or
                    AuthorizationClaim.MODIFY_ASSET_FIELDS or
                    AuthorizationClaim.MODIFY_ASSET_BARCODES => "Admin_ParamFeatures.asp#featuresettings_assetmanagement",
                AuthorizationClaim.MODIFY_SLA => "Admin_ParamFeatures.asp#featuresettings_servicelevelagreements",
                AuthorizationClaim.MODIFY_NOTIFICATIONS => _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.SimplifiedEmail, false) ? "Admin_ParamOptional.asp#featuresettings_administrationmenu" : "Admin_ParamEmail.asp",
                AuthorizationClaim.MODIFY_API => "Admin_ParamFeatures.asp#featuresettings_api",
                AuthorizationClaim.MODIFY_QUICK_NOTES or AuthorizationClaim.MODIFY_QUICK_NOTE_OVERRIDES => "Admin_ParamFeatures.asp#featuresettings_quicknotes",
                _ => "",
            };
        }
    }
}
