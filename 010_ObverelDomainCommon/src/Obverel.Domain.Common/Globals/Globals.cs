/*
 * Shared enumerations, constants and table factories that other layers refer to by name: trace
 * event ids, validation contexts, entity names, sort directions, parameter-row names and known
 * system users. The constant members forward to validation and resource enums, so callers need
 * only this class. Each of the three factory methods returns a new, empty DataTable whose columns
 * follow a database table type. Static fields are set once, when the type initializes.
 */
using System.Data;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;

namespace Obverel.Domain.Common.Globals
{
    /// <summary>
    /// Application-wide constants, enumerations and helpers shared by every layer.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Event identifiers written with trace events.
        /// </summary>
        public enum TraceEventID
        {
            /// <summary>
            /// Values are explicit and cast to int as trace event ids, so changing one changes the
            /// id written to log output; TracingUtilities uses DomainCommonTraceEvent.
            /// </summary>
            DomainCommonTraceEvent = 1,
            TracingInteractorTraceEvent = 2,
            BusinessLogic = 3,
            InfoDatabase = 4,
            InformationalMessage = 5,
            RuleEvaluatorTracingEvent = 6,
            PasswordPolicy = 7,
            ScalableOrgLocation = 8,
            ActiveDirectory = 9,
            ActiveDirectoryOperations = 10,
            CommonActiveDirectoryMessages = 11,
            /// <summary>
            /// Ids run from 1 to 13 with no gaps; enum members may share a value without any
            /// compiler error, so a new id needs a number not used yet.
            /// </summary>
            ActiveDirectoryInteractor_Resolve_UserIdResolution = 12,
            Business_LdapSearchInteractor = 13,
        }

        /// <summary>
        /// The context in which a data model or DTO is validated. The operations and the data-model builders name
        /// the same context differently (a fetch by id is a read, a creation's structural check a create): such
        /// names share one value, so the builder's checks run for the operation's call.
        /// </summary>
        public enum ValidationContext
        {
            /// <summary>
            /// A member without a value takes the previous member's value plus one, aliases
            /// included. Read is 1 and ReadById through DTOBusinessLogic are also 1;
            /// ReadForIssueNumber follows DTOBusinessLogic and is 2, Create is 3, Update 4, Remove
            /// 5, and so on up to NoteCreateNewNoteWithIssue at 21.
            /// </summary>
            None = 0,
            Read,
            /// <summary>
            /// Aliases compare equal, so a switch cannot list two of these names as separate cases,
            /// and ToString on value 1 returns one of the shared names with no defined choice.
            /// </summary>
            ReadById = Read,
            Fetch = Read,
            FetchValidationContext = Read,
            DataModel = Read,
            DTO = Read,
            DTOBusinessLogic = Read,
            /// <summary>
            /// Inserting a member above this point, or giving an alias a new value, shifts every
            /// implicit value that follows.
            /// </summary>
            ReadForIssueNumber,
            IssueNumberLookup = ReadForIssueNumber,
            Create,
            CreationValidationContext = Create,
            StructuralValidation = Create,
            Update,
            Modify = Update,
            ModificationValidationContext = Update,
            Remove,
            /// <summary>
            /// From Remove on, each name has its own value.
            /// </summary>
            Inactivate,
            Rebuild,
            Lock,
            Unlock,
            GetCheckoutStatus,
            /// <summary>
            /// The DTO_ contexts are distinct values, not aliases of Create, Update, Inactivate or
            /// ReadById.
            /// </summary>
            DTO_Create,
            DTO_Update,
            DTO_UpdatePassword,
            DTO_Inactivate,
            DTO_Read_With_ID,
            /// <summary>
            /// The Issue contexts run from 16 to 20, and NoteCreateNewNoteWithIssue is 21.
            /// </summary>
            IssueCreate,
            IssueReadOne,
            IssueUpdateOne,
            IssueQuery,
            IssueSearch,
            NoteCreateNewNoteWithIssue,
        }

        /// <summary>
        /// Names of the entities an operation works on.
        /// </summary>
        public enum EntityName
        {
            /// <summary>
            /// None is 0, the value of a field that was never set; entities follow from 1 in
            /// declaration order, so Location (3) and Locations (4) are separate values.
            /// </summary>
            None = 0,
            Attachment,
            Issue,
            Location,
            Locations,
            MenuItem,
            Note,
            Organization,
            OrganizationModel,
            Query,
            ServiceLevel,
            ServiceLevelAgreement,
            ServiceLevelSeverity,
            User,
        }

        /// <summary>
        /// Sort direction; its lower-case name is the keyword of a sort command.
        /// </summary>
        public enum SortDirection
        {
            /// <summary>
            /// Ascending is 1 and Descending is 2; a default-initialized value is None, which names
            /// no direction.
            /// </summary>
            None = 0,
            Ascending,
            Descending,
        }

        /// <summary>
        /// List numbers of the user-defined list fields.
        /// </summary>
        public enum UdfListNumber
        {
            /// <summary>
            /// Values are explicit, so a list number converts by cast, for example (UdfListNumber)2
            /// is User_2; a number outside 1 to 3 casts without error but matches no member.
            /// </summary>
            User_1 = 1,
            User_2 = 2,
            User_3 = 3,
        }

        /// <summary>
        /// Users that the system itself acts as.
        /// </summary>
        public enum KnownSystemUsers
        {
            /// <summary>
            /// The only member has the value 0, so default(KnownSystemUsers) is
            /// ActiveDirectoryImportProcess.
            /// </summary>
            ActiveDirectoryImportProcess,
        }

        /// <summary>
        /// Names of the rows of the [Parameters] table.
        /// </summary>
        public enum ApplicationParameter
        {
            /// <summary>
            /// No values are given, so members are numbered from 0 in this order, and adding one in
            /// the middle renumbers all that follow. Names are case-sensitive, so pairs such as
            /// CustomerIDLabel and CustomerIdLabel, or SiteID and SiteId, are separate members with
            /// different values.
            /// </summary>
            ASSET_BARCODE_SHOW_TEXT,
            ASSET_BARCODE_TYPE,
            ActiveDirectoryUseUserDefinedField1,
            ActiveDirectoryUseUserDefinedField2,
            ActiveDirectoryUseUserDefinedField3,
            AgentRequestSubmit,
            AllowAgentRequests,
            AllowHtmlNotes,
            AllowIssueNoteFormatting,
            AllowResetPassword,
            AplAllowPasswordlessLogin,
            AplClientBaseURL,
            AplHasOutgoingEmailConfigured,
            AplMagicSignInLinkExpirationInMinutes,
            AplObverelHelpDeskName,
            ApplicationUrl,
            AssetLabel,
            AssetLabelPlural,
            AssetManagementIsEnabled,
            AssignedToNextActionableUsers,
            AttachmentBlockHighRisk,
            AttachmentsMaxSize,
            AuthenticationMfaOtpMagicTokenExpirationInMinutes,
            AuthenticationMode,
            AutomaticLicenseUpdate,
            BASE_SERVER_NAME,
            BillingLabel,
            BrowserTitle,
            BrowserTitleLabel,
            ChangeProfileNotifyUser,
            CustomerIDLabel,
            CustomerIdLabel,
            CustomerIsViewer,
            CustomerIsViewerOfRelatedIssues,
            DefaultIssueHubTab,
            DepartmentRouteRules,
            DepartmentTableMapping,
            DisplayName,
            EMAIL_ENABLED,
            ENGINEERED_WORKFLOW_ACTIVE,
            EmailTaskAssignedEnabled,
            EmailWhenUserProfileIsChanged,
            Email_UseHTMLFormat,
            EnableActiveDirectory,
            EnableAiAssistant,
            EnableApi,
            EnableAssetManagement,
            EnableIssueChangeAudit,
            EnableKnowledge,
            EnableProjects,
            EnableRichTextNotes,
            EnableServiceCatalog,
            EnableSingleSignOn,
            EnableVersionUpdateAlerts,
            FAVICON,
            GlobalSettingsInstanceId,
            GoAgent4Active,
            IsOEMEnabled,
            IsRichTextEnabled,
            IsUsingAuthenticationTypes,
            IssPrevCsrfSFEnabled,
            IssueLabel,
            IssueLabelPlural,
            IssueMaxRecordsToReturn,
            IssueTasksEnabled,
            IssueTypeLabel,
            IssueTypeLabelPlural,
            KnowledgeBaseLabel,
            LICENSING_SITE_ID,
            LOGINLOGO,
            LOGOLEFTMENU,
            LOGOLEFTMENULINK,
            LOGOTITLEBAR,
            LOGOTITLEBARLINK,
            LastLicenseCheck,
            LatestISKVersionAvailable,
            LatestVersion,
            LicenseKey,
            LicenseResponseContent,
            LicenseResponseContentToken,
            LicensedSiteID,
            LimitPortalAccessToOneWorkstation,
            LocationLabel,
            LocationLabelText1,
            LocationLabelText2,
            LocationLabelText3,
            LocationMenuLabel,
            LocationTableMapping,
            LocationTextI,
            LocationTextII,
            LocationTextIII,
            LocationsMenuLabel,
            LogoLeftFilename,
            LogoLeftURL,
            LogoRightFilename,
            LogoRightURL,
            MaxResetTokenAgeInHours,
            MaximumListItemsToDisplay,
            MicrosoftDefaultCertificateBitSize,
            NoteSeparatorCharacters,
            OBVERELLOGO,
            ObverelTitle,
            OnlineHelpEnabled,
            OrganizationDateI,
            OrganizationDateII,
            OrganizationLabel,
            OrganizationLabelPlural,
            OrganizationListI,
            OrganizationListII,
            OrganizationListIII,
            OrganizationListIV,
            OrganizationListV,
            OrganizationMembershipListPageSize,
            OrganizationTableMapping,
            OrganizationTextI,
            OrganizationTextII,
            OrganizationTextIII,
            OrganizationTextIV,
            OrganizationTextV,
            OrganizationUDFDateLabelOne,
            OrganizationUDFDateLabelTwo,
            OrganizationUDFListLabelFive,
            OrganizationUDFListLabelFour,
            OrganizationUDFListLabelOne,
            OrganizationUDFListLabelThree,
            OrganizationUDFListLabelTwo,
            OrganizationUDFTextLabelFive,
            OrganizationUDFTextLabelFour,
            OrganizationUDFTextLabelOne,
            OrganizationUDFTextLabelThree,
            OrganizationUDFTextLabelTwo,
            OutgoingEmailProcessingEnabled,
            ParamLab_Case,
            ParamLab_CaseClaim,
            ParamLab_CaseClaimContract,
            ParamLab_CaseClaimContractLine,
            ParamLab_CaseClaimReplacementDevice,
            ParamLab_CaseDevice,
            ParamLab_Contract,
            ParamLab_ContractLine,
            ParamLab_ContractLineRenewalParent,
            ParamLab_ContractLineRenewalParentContractLine,
            ParamLab_Customer,
            ParamLab_Device,
            ParamLab_DeviceInContractLine,
            ParmSlaAttributeToUse,
            ParmSlaDefault,
            ParmSla_UseAssetSla,
            PasswordMaximumAgeDays,
            PasswordlessLoginEnabled,
            ProductProfileRegistrationCompany,
            ProjectCatLabel,
            ProjectCatLabelPlural,
            ProjectCategoryLabel,
            ProjectCategoryLabelPlural,
            ProjectRollUp,
            ProjectsLabel,
            ProjectsLabelPlural,
            RegionLabel,
            RowsPerPage,
            SESSION_TIMEOUT_IN_MINUTES,
            SINGULAR_ISSUE_LABEL,
            SOFTWARE_RESOLUTION_ASSIGNMENT,
            SOFTWARE_USE_NEXT_ACTION_BY,
            SearchHardLimit,
            ServerDeploymentsInProgress,
            SessionNonRollingEnabled,
            SessionNonRollingTimeoutInDays,
            ShouldWarnUserOfPasswordExpiration,
            ShowAssetInUseRate,
            ShowAssetInUseUnits,
            ShowAssetPurchaseInformation,
            ShowAssetStatus,
            ShowAssignedTo,
            ShowAuthorised,
            ShowCause,
            ShowClass,
            ShowCreatedBy,
            ShowEmail,
            ShowFax,
            ShowGuide,
            ShowLocation,
            ShowPhone,
            ShowRequestedBy,
            ShowUrgency,
            SimplifiedEmail,
            SiteID,
            SiteId,
            SiteToken,
            SubjectLabel,
            SubmitterLabel,
            SubstatusesEnabled,
            SystemDeleteAbility,
            TasksEnabled,
            URL,
            UseAgentTimers,
            UseAiIssueSummaries,
            UseAssetIssueRelationships,
            UseAssetRelationships,
            UseAttachments,
            UseAuditLogRetention,
            UseBilling,
            UseCauses,
            UseChangeManagement,
            UseCheckForNewReleases,
            UseContacts,
            UseCustomForms,
            UseDepartments,
            UseHolidayCalendar,
            UseImpacts,
            UseIssueLinks,
            UseIssueSubscriptions,
            UseIssueTasks,
            UseKnowledgeCategories,
            UseLocations,
            UseNoteSearch,
            UseOrganizationTypes,
            UseOrganizations,
            UseProblemManagement,
            UseProjectTasks,
            UsePurchasing,
            UseRelatedIssueTemplates,
            UseRelatedIssues,
            UseResolutions,
            UseRichText,
            UseRoles,
            UseSamlAuthentication,
            UseScheduledIssues,
            UseServiceLevelAgreements,
            UseSeverities,
            UseStatusFields,
            UseSupportSurveys,
            UseTeams,
            UseUrgencies,
            UseUserDefinedList1,
            UseUserDefinedList2,
            UseUserDefinedList3,
            UseUserDefinedList4,
            UseUserGroups,
            UseVendors,
            UseWebHook,
            UserDateI,
            UserListI,
            UserListII,
            UserListIII,
            UserTextI,
            UserTextII,
            UserTextIII,
            UsersUDFLabelDate1,
            UsersUDFLabelList1,
            UsersUDFLabelList2,
            UsersUDFLabelList3,
            UsersUDFLabelText1,
            UsersUDFLabelText2,
            UsersUDFLabelText3,
            VersionUpdateLastChecked,
            bAPIEnabled,
            bAPIInstalled,
            iAPIV2TokenTimeoutInMinutes,
            IssueDetailListSearchMaximumResults
        }

        /// <summary>
        /// Resource strings for the generic data model operation failures.
        /// </summary>
        public static class Messages
        {
            /// <summary>
            /// These are const, so their values are copied into each assembly that uses them at
            /// compile time; a change reaches callers only when they are rebuilt.
            /// </summary>
            public const ApplicationResourceManager.ResourceString GenericFetchFailureMessage = ApplicationResourceManager.ResourceString.EntityNotFoundForEntityID;
            public const ApplicationResourceManager.ResourceString GenericQueryFailureMessage = ApplicationResourceManager.ResourceString.EntityQueryFailed;
            public const ApplicationResourceManager.ResourceString GenericFetchNoResultsMessage = ApplicationResourceManager.ResourceString.EntityDoesNotExist;
        }

        /// <summary>
        /// Validation categories for the generic data model operations.
        /// </summary>
        public static class Categories
        {
            /// <summary>
            /// Forwards the DTOValidationResult category, so generic operations can tag results
            /// through Globals alone; as a const it is also compiled into callers.
            /// </summary>
            public const DTOValidationResult.Categories DataModelOperations = DTOValidationResult.Categories.DataModelOperations;
        }

        /// <summary>
        /// Const as well, so its value is copied into callers at compile time like the constants
        /// above.
        /// </summary>
        public const int UserDefinedFieldTypeIDValueForListType = 3;

        /// <summary>
        /// Fits string.Split directly: "a,b;c".Split(TextDelimiters) gives a, b and c.
        /// </summary>
        public static readonly char[] TextDelimiters = { ',', ';' };

        /// <summary>
        /// User IDs are compared without regard to case, as the database does.
        /// </summary>
        public static readonly StringComparer UserIdComparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// A cached Type for object, so comparisons against it need not repeat typeof.
        /// </summary>
        public static readonly Type TypeForObject = typeof(object);

        /// <summary>
        /// Full names of built-in types held as text, for example FullTypeNameForSystemInt32 is
        /// System.Int32 and FullTypeNameForSystemBoolean is System.Boolean.
        /// </summary>
        public static readonly string FullTypeNameForSystemBoolean = typeof(bool).FullName;
        public static readonly string FullTypeNameForSystemByte = typeof(byte).FullName;
        public static readonly string FullTypeNameForSystemInt16 = typeof(short).FullName;
        public static readonly string FullTypeNameForSystemInt32 = typeof(int).FullName;
        public static readonly string FullTypeNameForSystemInt64 = typeof(long).FullName;
        public static readonly string FullTypeNameForSystemSingle = typeof(float).FullName;
        public static readonly string FullTypeNameForSystemDouble = typeof(double).FullName;
        public static readonly string FullTypeNameForSystemDecimal = typeof(decimal).FullName;
        /// <summary>
        /// DateTime and Guid complete the set; any other type has no entry here.
        /// </summary>
        public static readonly string FullTypeNameForSystemDateTime = typeof(DateTime).FullName;
        public static readonly string FullTypeNameForSystemGuid = typeof(Guid).FullName;

        /// <summary>
        /// Rows of the [dbo].[CreateNoteTable] table type.
        /// </summary>
        public static DataTable GenerateCreateNoteDataTable()
        {
            // Each call returns a new, empty table. Columns are added in the table type's order
            // because table-valued parameters are matched by column position, so reordering or
            // retyping them here must follow the database type.
            var dataTable = new DataTable("CreateNoteTable");
            dataTable.Columns.Add("CreatedBy", typeof(string));
            dataTable.Columns.Add("CreatedDate", typeof(DateTime));
            dataTable.Columns.Add("NoteText", typeof(string));
            // When rows are filled, ValueOrDBNull from ExtensionMethods gives DBNull.Value for a
            // null field value.
            dataTable.Columns.Add("IsPrivate", typeof(bool));
            dataTable.Columns.Add("IsRichText", typeof(bool));
            return dataTable;
        }

        /// <summary>
        /// Rows of the [dbo].[IssueUserDefinedFieldTable] table type.
        /// </summary>
        public static DataTable GenerateCreateIssueUserDefinedFieldsDataTable()
        {
            // Same pattern: a new, empty table whose three columns follow the table type's order.
            var dataTable = new DataTable("IssueUserDefinedFieldTable");
            dataTable.Columns.Add("IssueNumber", typeof(int));
            dataTable.Columns.Add("UserDefinedFieldID", typeof(int));
            dataTable.Columns.Add("Value", typeof(string));
            return dataTable;
        }

        /// <summary>
        /// Rows of the [dbo].[OrderedTextValueTable] table type.
        /// </summary>
        public static DataTable GenerateOrderedTextValueDataTable()
        {
            // ForEachWithIndex supplies a 0-based index that fits the Ordinal column; for example,
            // the values a and b give the rows (0, a) and (1, b).
            var dataTable = new DataTable("OrderedTextValueTable");
            dataTable.Columns.Add("Ordinal", typeof(int));
            dataTable.Columns.Add("Value", typeof(string));
            return dataTable;
        }
    }
}
