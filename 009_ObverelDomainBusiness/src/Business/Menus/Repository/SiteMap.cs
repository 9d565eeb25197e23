/*
 * Holds the shared constants and fields for the settings site map. These are brace placeholder
 * tokens for links and headers, fixed headers for the middle sections, and per-section arrays of
 * link group ids and page ids. The const values are fixed at compile time. The readonly fields can
 * only be assigned while the object is being constructed. A few fields, such as the asset table
 * and issue customization headers, are not readonly and can be reassigned later. Two public
 * methods give callers the ordered top-level settings groups and the user dropdown group, which is
 * picked out of GetLinkGroups by its id.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.Menus.interfaces;
using Obverel.Domain.Models.Menus;

// ReSharper disable StringLiteralTypo

namespace Obverel.Domain.Business.Menus.Repository
{
    public partial class SiteMap : ISiteMap
    {
        #region Link Tokens

        /// <summary>
        /// Tokens are literal placeholder text, and any replacement must match them character for
        /// character. For example, "{custom.issue.label}" here is the same text used in the main
        /// menu headers.
        /// </summary>
        private const string _issueIdToken = "{relevant.issue.id}";
        private const string _issueLabelToken = "{custom.issue.label}";
        /// <summary>
        /// The plural token begins with the singular token's text, so a plain substring replace of
        /// "{custom.issue.label}" run first would also hit the start of
        /// "{custom.issue.label.plural}" and leave ".plural}" behind.
        /// </summary>
        private const string _issueLabelPluralToken = "{custom.issue.label.plural}";
        private const string _assetLabelToken = "{custom.asset.label}";
        private const string _assetLabelPluralToken = "{custom.asset.label.plural}";
        private const string _billingLabelToken = "{custom.billing.label}";
        private const string _menuIdToken = "{relevant.menu.id}";
        private const string _colorThemeIdToken = "{relevant.theme.id}";
        private const string _productIdToken = "{relevant.product.id}";
        private const string _productNameToken = "{relevant.product.name}";
        private const string _customerOrgIdToken = "{relevant.customerorganization.id}";

        #endregion

        #region Middle Sections - System

        private const string _systemSettingsMiddleHeader = "System Settings";
        /// <summary>
        /// This header is itself a token rather than plain text, and it is the same placeholder as
        /// the knowledge base header in the main menu.
        /// </summary>
        private const string _knowledgeBaseMiddleHeader = "{custom.knowledgeBase.label}";

        #region General Lookup Sections
        /// <summary>
        /// Readonly but not const, so its value is set during construction instead of being written
        /// here.
        /// </summary>
        private readonly string _lookupMiddleHeader;
        private readonly LinkGroupId[] _lookupMiddleGroupIds;
        #endregion System Settings

        #region System Settings
        private readonly LinkGroupId[] _systemMiddleGroupsIds;
        #endregion System Settings

        #region Knowledge Base
        private readonly LinkGroupId[] _knowledgeBaseMiddleGroupIds;

        #region Outgoing Email

        /// <summary>
        /// A const header sits beside readonly arrays, so the header text is fixed while the
        /// section's links are set at construction.
        /// </summary>
        private const string _outgoingEmailMiddleHeader = "Outgoing Email";

        /// <summary>
        /// Unlike the neighbouring LinkGroupId arrays, this holds PageId values, so it lists single
        /// pages rather than groups of links.
        /// </summary>
        private readonly PageId[] _knowledgeBaseArticlePageIds;
        #endregion Outgoing Email

        #region Business Rules

        private readonly string _businessRulesTitle;
        private readonly LinkGroupId[] _businessRulesMiddleGroupIds;

        #endregion Business Rules

        #region Outgoing Email

        private readonly string _outgoingEmailMiddleTitle;
        private readonly LinkGroupId[] _incomingEmailMiddleGroupIds;

        #endregion Outgoing Email

        #region Issue Settings

        private readonly string _issueAdministrationMiddleHeader;

        private readonly LinkGroupId[] _issueAdministrationMiddleGroupIds;

        #endregion Issue Settings

        #region Survey Settings

        private readonly string _surveyMiddleHeader;

        private readonly LinkGroupId[] _surveyLinkGroupIds;

        #endregion Survey Settings

        #region Identity Manager

        private readonly string _identityManagementMiddleHeader;

        private readonly LinkGroupId[] _identityManagementMiddleLinkGroupIds;

        #endregion Identity Manager

        #region Asset Table

        /// <summary>
        /// Not readonly, so this header can change after construction, unlike most headers in this
        /// class.
        /// </summary>
        private string _assetTableMiddleHeader;

        private readonly LinkGroupId[] _assetTableMiddleSection;
        #endregion Asset Table

        #region Asset Management

        /// <summary>
        /// Also not readonly, so it can be reassigned after construction.
        /// </summary>
        private string _assetManagementMiddleHeader;

        private readonly LinkGroupId[] _assetManagementMiddleGroupIds;

        private readonly LinkGroupId[] _assetManagementMiddleGroupIds_WithoutRecurringAdd;

        /// <summary>
        /// Holds page ids rather than group ids.
        /// </summary>
        private readonly PageId[] _assetManagementViewGroup;

        #endregion Asset Management

        #region Software Purchases

        private readonly string _softwarePurchasesMiddleHeader;

        private readonly LinkGroupId[] _softwarePurchasesMiddleGroupIds;

        #endregion Software Purchases

        #region Service Level Agreements

        private const string _middleHeader_ServiceLevelAgreements = "Service Level Agreements";

        private readonly LinkGroupId[] _middleSections_ServiceLevelAgreements;

        #endregion Service Level Agreements

        #region Tasks

        private const string _taskAndTaskGroupsMiddleHeader = "Tasks";

        private readonly LinkGroupId[] _taskAndTaskGroupMiddleGroupIds;

        #endregion Tasks

        #region Issue Customization

        /// <summary>
        /// Both issue customization fields are writable, so their header and group ids can be
        /// replaced after construction.
        /// </summary>
        private string _issueCustomizationMiddleHeader;

        private LinkGroupId[] _issueCustomizationMiddleLinkGroupIds;

        #endregion Issue Customization

        #region Billing

        private readonly string _billingMiddleHeader;

        private readonly LinkGroupId[] _billingMiddleLinkGroupIds;

        #endregion Billing

        #region Location Management

        /// <summary>
        /// The location and organization headers embed tokens, so their displayed text depends on
        /// the placeholder being replaced.
        /// </summary>
        private const string _locationMiddleHeader = "{custom.locations.label} Management";

        private readonly LinkGroupId[] _locationMiddleLinkGroupIds;

        #endregion Location Management

        #region Organization Management

        private const string _organizationMiddleHeader = "{custom.organization.label} Management";

        private readonly LinkGroupId[] _organizationMiddleGroupIds;

        #endregion Organization Management

        #region User Management

        private const string _userMiddleHeader = "User Management";

        private readonly LinkGroupId[] _userMiddleGroupIds;

        /// <summary>
        /// The "_WithImportAction" arrays are kept as separate fields from the plain user,
        /// location, organization and group arrays, so each has to be edited on its own.
        /// </summary>
        private readonly LinkGroupId[] _userMiddleGroupIds_WithImportAction;

        private readonly LinkGroupId[] _locationMiddleLinkGroupIds_WithImportAction;

        private readonly LinkGroupId[] _locationMiddleLinkGroupIds_WithRegionImportAction;

        private readonly LinkGroupId[] _organizationMiddleGroupIds_WithImportAction;

        private readonly LinkGroupId[] _departmentMiddleGroupIds_WithImportAction;

        /// <summary>
        /// Holds page ids rather than group ids.
        /// </summary>
        private readonly PageId[] _userSpecificPageIds;

        #endregion User Management

        #region Group Management

        private const string _groupMiddleHeader = "Group Management";

        private readonly LinkGroupId[] _groupMiddleGroupIds;

        private readonly LinkGroupId[] _groupMiddleGroupIds_WithImportAction;

        #endregion Group Management

        #region Reports

        private const string _reportsMiddleHeader = "Reports";

        private readonly LinkGroupId[] _reportsMiddleGroupIds;


        #endregion Reports
        #endregion System

        #region Middle Sections - Issues

        #region Issue Management

        private readonly string _issueMiddleHeader;

        private readonly LinkGroupId[] _issueMiddleLinkGroupIds;

        private readonly LinkGroupId[] _issueMiddleLinkGroupIds_WithoutAttachmentsRedirect;

        /// <summary>
        /// A separate array from _issueMiddleLinkGroupIds, so changing one does not change the
        /// other.
        /// </summary>
        private readonly LinkGroupId[] _issueStopCloseMiddleLinkGroupIds;

        #endregion Issue Management

        #region Calendar

        private readonly string _calenderMiddleHeader;

        private readonly LinkGroupId[] _calendarLinkGroupIds;

        #endregion Calendar

        #region Projects

        private readonly string _projectsMiddleHeader;

        private readonly LinkGroupId[] _projectsMiddleGroupIds;

        private readonly PageId[] _projectsSpecificPageIds;

        private readonly PageId[] _projectCategorySpecificPageIds;

        private readonly PageId[] _projectSubstatusSpecificPageIds;

        #endregion Projects

        #region trakPC

        /// <summary>
        /// A writable header with no group array beside it in this class.
        /// </summary>
        private string _trakPcMiddleHeader;

        #endregion trakPC

        #region Departments

        private readonly string _departmentMiddleHeader;

        #endregion Departments

        #region integrations

        private const string _integrations_MiddleHeader = "Integrations";

        private readonly LinkGroupId[] _integrations_MiddleSections;

        #endregion

        #endregion Middle Sections - Issues

        #endregion Link Tokens

        #region Link Section Inferred Methods

        /// <summary>
        /// Builds a new list on each call with a fixed order: General, System, Issue, Billing,
        /// Integrations, Services. Edits by a caller do not carry into later calls.
        /// </summary>
        public IList<LinkGroupId> GetSettingsMenuLinkGroupIds()
        {
            return new List<LinkGroupId>
            {
                LinkGroupId.General,
                LinkGroupId.System,
                LinkGroupId.Issue,
                LinkGroupId.Billing,
                LinkGroupId.Integrations,
                LinkGroupId.Services
            };
        }

        public LinkGroup GetUserDropdownLinkGroup()
        {
            // First throws InvalidOperationException if no group from GetLinkGroups has the
            // UserToolbar id. GetLinkGroups is called again on every call.
            return GetLinkGroups().First(lg => lg.Id == LinkGroupId.UserToolbar);
        }

        #endregion Link Section Inferred Methods
    }
}
