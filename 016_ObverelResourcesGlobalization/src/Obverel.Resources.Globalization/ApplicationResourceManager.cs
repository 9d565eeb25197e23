/*
 * Maps typed identifiers to localized text held in embedded .resources sets of this library's own
 * assembly. Callers pick an entry from one of two identifier enums and, if they want, a
 * deployment. The public getters turn the enum member's name into the lookup key and pass it to
 * one private helper, along with a function that picks a base name. That helper resolves the base
 * name (the API set unless the deployment equals MVC), builds a ResourceManager over the executing
 * assembly and returns the string for the current UI culture. The formatted variants run
 * String.Format over that result and pass null through unchanged.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obverel.Resources.Globalization
{
    /// <summary>
    /// Holds no mutable state of its own. The base names are fixed during type initialization and
    /// the assembly is resolved once, so its members need no setup and no call order.
    /// </summary>
    public static class ApplicationResourceManager
    {
        /// <summary>
        /// Selects which of the two resource sets a lookup reads. Only the value of MVC, which
        /// Website shares, selects the MVC sets. Every other value, including Unknown, goes to the
        /// API sets, because the base-name selectors test equality with MVC alone.
        /// </summary>
        public enum ApplicationResourceDeployment
        {
            /// <summary>
            /// Unknown has the value 0, the default of this enum. An uninitialized field, or a
            /// literal 0 passed where a deployment is expected, lands here and so reads the API
            /// resources.
            /// </summary>
            Unknown,
            API,
            MVC,

            // Other names the API v1 code uses for the same two resource sets.
            Api = API,
            /// <summary>
            /// Each alias shares the underlying value of its target, so an alias and its target
            /// cannot be told apart once assigned.
            /// </summary>
            PublicApi = API,
            PUBLIC_API = API,
            Client = API,
            ObverelSaaS = API,
            UserInterface = API,
            /// <summary>
            /// Website is the only alias that reaches the MVC sets. ToString on an aliased value
            /// may yield either name, which has no effect here because this class only compares
            /// deployments with MVC.
            /// </summary>
            Website = MVC
        }

        #region Base Names for Resources
        /// <summary>
        /// Set during type initialization in textual order. Each resolves to
        /// "&lt;namespace&gt;.Resources.&lt;member name&gt;", for example
        /// Obverel.Resources.Globalization.Resources.ApiStringResources. That name must match the
        /// manifest name of the embedded resource for lookups to find anything.
        /// </summary>
        private static readonly string _apiStringResourcesBaseName = GenerateFullResourceName(ResourceBaseNames.ApiStringResources);
        private static readonly string _mvcStringResourcesBaseName = GenerateFullResourceName(ResourceBaseNames.MvcStringResources);

        /// <summary>
        /// Text-file resources live in their own sets. A key that exists in both ResourceString and
        /// ResourceTextFile, such as CreateLocationAsync, therefore reads a different entry
        /// depending on which getter is used.
        /// </summary>
        private static readonly string _apiTextFileResourcesBaseName = GenerateFullResourceName(ResourceBaseNames.ApiTextFileResources);
        private static readonly string _mvcTextFileResourcesBaseName = GenerateFullResourceName(ResourceBaseNames.MvcTextFileResources);

        /// <summary>
        /// Only the member names matter, because GenerateFullResourceName formats the enum value
        /// into the base name. Renaming a member changes which embedded resource is looked up.
        /// </summary>
        private enum ResourceBaseNames
        {
            ApiStringResources,
            MvcStringResources,
            ApiTextFileResources,
            MvcTextFileResources
        }

        /// <summary>
        /// Passed as a Func delegate to the shared lookup helper, so its default argument never
        /// applies on that path. MVC or Website gives the MVC string set; API, Unknown or any API
        /// alias gives the API string set.
        /// </summary>
        private static string GetStringResourcesBaseNameForCurrentExecutingAssembly(ApplicationResourceDeployment applicationResourceDeployment = ApplicationResourceDeployment.API)
        {
            return (applicationResourceDeployment == ApplicationResourceDeployment.MVC) ? _mvcStringResourcesBaseName : _apiStringResourcesBaseName;
        }

        /// <summary>
        /// Same selection rule as the string selector, but over the text-file base names. It is a
        /// separate method so the lookup helper can be handed either selector as a delegate.
        /// </summary>
        private static string GetTextResourcesBaseNameForCurrentExecutingAssembly(ApplicationResourceDeployment applicationResourceDeployment = ApplicationResourceDeployment.API)
        {
            return (applicationResourceDeployment == ApplicationResourceDeployment.MVC) ? _mvcTextFileResourcesBaseName : _apiTextFileResourcesBaseName;
        }
        #endregion

        #region Resource Managers
        /// <summary>
        /// A Lazy built from a factory alone runs that factory once, even when several threads
        /// reach Value first. Because the lambda is compiled into this library,
        /// GetExecutingAssembly yields the assembly that holds this class and its embedded
        /// resources, whichever assembly calls the public getters.
        /// </summary>
        private static readonly Lazy<Assembly> _currentExecutingAssemblyLazyInitializer = new Lazy<Assembly>(() => Assembly.GetExecutingAssembly());

        private static readonly Lazy<IReadOnlyDictionary<String, ResourceManager>> _resourceManagerDictionaryLazyInitializer = new Lazy<IReadOnlyDictionary<String, ResourceManager>>(() =>
        {
            var resourceManagers = new Dictionary<String, ResourceManager>()
                {
                    { _apiStringResourcesBaseName, new ResourceManager(_apiStringResourcesBaseName, _currentExecutingAssemblyLazyInitializer.Value) },
                    { _mvcStringResourcesBaseName, new ResourceManager(_mvcStringResourcesBaseName, _currentExecutingAssemblyLazyInitializer.Value) },
                    { _apiTextFileResourcesBaseName, new ResourceManager(_apiTextFileResourcesBaseName, _currentExecutingAssemblyLazyInitializer.Value) },
                    { _mvcTextFileResourcesBaseName, new ResourceManager(_mvcTextFileResourcesBaseName, _currentExecutingAssemblyLazyInitializer.Value) }
                };

            return new ReadOnlyDictionary<String, ResourceManager>(resourceManagers);
        });
        #endregion

        #region Resource Identifier Enums
        /// <summary>
        /// Each member's name, obtained through ToString, is the key looked up in the string
        /// resource set, so every member needs a same-named entry there. The numeric values are
        /// never used: members can be reordered or regrouped freely, but renaming one requires
        /// renaming its resource key too.
        /// </summary>
        public enum ResourceString
        {
            #region General Use for STRINGS
            /// <summary>
            /// Members are used verbatim as keys. ResourceManager matches names case-sensitively
            /// unless IgnoreCase is set, which this class never does, so spelling and case must
            /// match the resource entry exactly.
            /// </summary>
            APILicensingErrorMessage,
            APIFeatureLicensingErrorMessage,
            APIFeatureIsNotAvailableForCurrentLicense,
            ArgumentNullOrEmpty,
            HTTP400Error,
            HTTP404Error,
            HTTP500Error,
            EntityQueryFailed,
            EntitySearchQueryFailed,
            ExistenceCheckFailed,
            EntityDoesNotExist,
            EntityCreationFailed,
            EntityEditFailed,
            EntityInactivateFailed,
            EntityPropertyIsInvalid,
            EntityPropertyIsNullOrEmpty,
            EntityPropertyIsNullOrEmptyOrWhitespace,
            EntityPropertyTextConversionIsInvalid,
            EntityExistenceForEntityIDSucceeded,
            EntityExistenceForEntityIDFailed,
            EntityPropertyIsNotDefinedInSetOfValidValues,
            EntityByteArrayPropertyWasNotConvertedFromBase64String,
            EntityRelatedPropertyValidationError,
            PropertyValueDoesNotExist,
            PropertyValueIsInactive,
            PropertyValueConversionError,
            PropertyValueIsInvalid,
            PropertyValueIsInvalidForSLAContext,
            PropertyValueIsInvalidForFeatureActivation,
            PropertyValueAlreadyExists,
            UserIDIsNotUnique,
            UserIDWasChanged,
            NoteIDValueRangeInvalid,
            NoteNotFoundForNoteID,
            NotesNotFoundForIssueNumber,
            IssueNumberValueRangeInvalid,
            IssueNotFoundForIssueNumber,
            IssueNumberDoesNotExist,
            IssueNumberListDoesNotExist,
            IssueNumberListIsNotDistinct,
            NoteCreatedByEmpty,
            NoteTextEmpty,
            NoteTextMaximumLengthInvalid,
            UserNotFoundForUserID,
            UserIDIsInactive,
            FileNotFound,
            AttachmentIDValueRangeInvalid,
            AttachmentNotFoundForAttachmentID,
            AttachmentIDDoesNotExist,
            AttachmentNotFoundForIssueNumber,
            AttachmentFileContentNotProvided,
            AttachmentIDShouldNotBeSpecifiedForCreate,
            AttachmentFileNameShouldNotBeSpecifiedForCreate,
            AttachmentFileSizeDoesNotEqualFileContentLength,
            ListOfIntegerIDsPoorlyFormatted,
            BindingFailedForParameter,
            AttachmentFileDoesNotExist,
            IllegalCharactersInFileName,
            DuplicateUserDefinedFields,
            ListOfIntegerIDsOverflow,
            ValidationFailedBecauseEntityIsNull,
            FailedEntitySerialization,
            UserDefinedFieldValueUndefined,
            UserDefinedFieldValueDataTypeError,
            UserDefinedFieldListValueDoesNotExistError,
            UserDefinedFieldListValueInactiveError,
            UserDefinedFieldIDMismatchError,
            UserDefinedFieldTypeIDMismatchError,
            UserDefinedFieldIssueNumberMismatchError,
            UserExecutionContextInvalid,
            UserDefinedFieldIssueDataIDDoesNotExistError,
            UserDefinedFieldValueIsOutOfRange,
            RequestIsUnauthorized,
            UnauthorizedAccessAttemptOccurred,
            CacheGeneratorFunctionFailure,
            CacheKeyIsNullOrEmpty,
            APIRateUseWarning,
            EntityPropertyLengthIsInvalid,
            EntityValidationFailed,
            /// <summary>
            /// This key is read from the string sets. ResourceTextFile has a matching Notes member,
            /// read from the text-file sets, so the two are fetched by separate getters.
            /// </summary>
            GetCurrentAPIMetadataMethodSummary,
            DataModelSerializationError,
            IssueStatusPropertyValueIsInvalid,
            SearchIssueFieldNameInvalid,
            EntityIDValueRangeIsInvalid,
            EntityIDIsNullOrEmpty,
            EntityNotFoundForEntityID,
            SearchForIssuesProducedZeroResults,
            InvalidCommaDelimitedSequence,
            InvalidQueryResultsPageSizeSpecified,
            InvalidComparisonValueForTwoProperties,
            QuerySetIndexIsZeroBased,
            NoQuerySetDefinitionsAreDefined,
            NextActionUserIsInvalid,
            NextActionPermissionIsNotSetForUser,
            UserTypeIDValueIsInvalidForLicense,
            UserDoesNotHavePermissionsToCloseIssue,
            #endregion

            #region For Resource API Controllers and Models - Attachment
            /// <summary>
            /// Controller documentation keys follow the pattern of method name plus Summary or
            /// ParameterDescription plus parameter name. The pattern is convention only; nothing
            /// here builds keys from parts.
            /// </summary>
            CreateAttachmentAsyncSummary,
            CreateAttachmentAsyncParameterDescriptionCreateAttachmentModel,
            GetAttachmentForAttachmentIDAsyncSummary,
            GetAttachmentForAttachmentIDAsyncParameterDescriptionAttachmentID,
            GetAttachmentForAttachmentIDAsyncParameterDescriptionIncludeAttachmentContent,
            GetAttachmentsForIssueNumberAsyncSummary,
            GetAttachmentsForIssueNumberAsyncParameterDescriptionIssueNumber,
            GetAttachmentsForIssueNumberAsyncParameterDescriptionIncludeAttachmentContent,
            GetAttachmentsInCompressedArchiveForIssueNumberAsyncSummary,
            GetAttachmentsInCompressedArchiveForIssueNumberAsyncParameterDescriptionIssueNumber,
            #endregion

            #region For Resource API Controllers and Models - Cause
            GetAllCausesAsyncSummary,
            GetCauseForCauseIDAsyncSummary,
            GetCauseForCauseIDAsyncParameterDescriptionCauseID,
            #endregion

            #region For Resource API Controllers and Models - Class
            GetAllClassesAsyncSummary,
            GetClassForClassIDAsyncSummary,
            GetClassForClassIDAsyncParameterDescriptionClassID,
            #endregion

            #region For Resource API Controllers and Models - Department
            GetAllDepartmentsAsyncSummary,
            GetDepartmentForDepartmentIDAsyncSummary,
            GetDepartmentForDepartmentIDAsyncParameterDescriptionDepartmentID,
            #endregion

            #region For Resource API Controllers and Models - Location
            GetAllLocationsAsyncSummary,
            GetLocationForLocationIdAsyncSummary,
            GetLocationForLocationIdAsyncParameterDescriptionLocationId,
            #endregion

            #region For Resource API Controllers and Models - Issue
            //Issue
            CreateIssueAsyncSummary,
            CreateIssueAsyncParameterDescriptionCreateIssueModel,
            GetIssueForIssueNumberAsyncSummary,
            GetIssuesForIssueNumbersAsyncSummary,
            GetIssueForIssueNumberAsyncParameterDescriptionIssueNumber,
            GetIssueForIssueNumberAsyncParameterDescriptionIncludeNotes,
            GetIssuesForIssueNumbersAsyncParameterDescriptionIssueNumbers,
            GetIssuesForIssueNumbersAsyncParameterDescriptionIncludeNotes,
            SearchIssuesAsyncSummary,
            SearchIssuesAsyncParameterDescriptionSearchIssueModel,
            UpdateIssueAsyncSummary,
            UpdateIssueAsyncParameterDescriptionUpdateIssueModel,
            //IssueType
            GetAllIssueTypesAsyncSummary,
            GetIssueTypeForIssueTypeIdAsyncSummary,
            GetIssueTypeForIssueTypeIdAsyncParameterDescriptionIssueTypeId,
            //IssueSubType
            GetAllIssueSubTypesAsyncSummary,
            GetIssueSubTypeForIssueSubTypeIdAsyncSummary,
            GetIssueSubTypeForIssueSubTypeIdAsyncParameterDescriptionIssueSubTypeId,
            //IssueSubType2
            GetAllIssueSubTypes2AsyncSummary,
            GetIssueSubType2ForIssueSubType2IdAsyncSummary,
            GetIssueSubType2ForIssueSubType2IdAsyncParameterDescriptionIssueSubType2Id,
            //IssueSubType3
            GetAllIssueSubTypes3AsyncSummary,
            GetIssueSubType3ForIssueSubType3IdAsyncSummary,
            GetIssueSubType3ForIssueSubType3IdAsyncParameterDescriptionIssueSubType3Id,
            //IssueSubType4
            GetAllIssueSubTypes4AsyncSummary,
            GetIssueSubType4ForIssueSubType4IdAsyncSummary,
            GetIssueSubType4ForIssueSubType4IdAsyncParameterDescriptionIssueSubType4Id,
            //MenuItem
            GetAllMenuItemsAsyncSummary,
            GetMenuItemForMenuItemIdAsyncSummary,
            GetMenuItemForMenuItemIdAsyncParameterDescriptionMenuItemId,
            //Note
            CreateNoteAsyncSummary,
            CreateNoteAsyncParameterDescriptionCreateNoteModel,
            GetNoteForNoteIdAsyncSummary,
            GetNotesForIssueNumberAsyncSummary,
            GetNoteForNoteIdAsyncParameterDescriptionNoteId,
            GetNotesForIssueNumberAsyncParameterDescriptionIssueNumber,
            //Organization
            GetAllOrganizationsAsyncSummary,
            GetOrganizationForOrganizationIdAsyncSummary,
            GetOrganizationForOrganizationIdAsyncParameterDescriptionOrganizationId,
            //Priority
            GetAllPrioritiesAsyncSummary,
            GetPriorityForPriorityIdAsyncSummary,
            GetPriorityForPriorityIdAsyncParameterDescriptionPriorityId,
            //Project
            GetAllProjectsAsyncSummary,
            GetProjectForProjectIdAsyncSummary,
            GetProjectForProjectIdAsyncParameterDescriptionProjectId,
            //ServiceLevelAgreement
            GetServiceLevelAgreementForServiceLevelAgreementIdAsyncSummary,
            GetAllServiceLevelAgreementsAsyncSummary,
            GetServiceLevelAgreementForServiceLevelAgreementIdAsyncParameterDescriptionServiceLevelAgreementId,
            //ServiceLevel
            GetServiceLevelForServiceLevelIdAsyncSummary,
            GetAllServiceLevelsAsyncSummary,
            GetServiceLevelForServiceLevelIdAsyncParameterDescriptionServiceLevelId,
            //ServiceLevelSeverity
            GetServiceLevelSeverityForServiceLevelSeverityIdAsyncSummary,
            GetAllServiceLevelSeveritiesAsyncSummary,
            GetServiceLevelSeverityForServiceLevelSeverityIdAsyncParameterDescriptionServiceLevelSeverityId,
            //ServiceLevelTerm
            GetServiceLevelTermForServiceLevelTermIdAsyncSummary,
            GetAllServiceLevelTermsAsyncSummary,
            GetServiceLevelTermForServiceLevelTermIdAsyncParameterDescriptionServiceLevelTermId,
            //Substatus
            GetAllSubstatusesAsyncSummary,
            GetSubstatusForSubstatusIdAsyncSummary,
            GetSubstatusForSubstatusIdAsyncParameterDescriptionSubstatusId,
            //TimeZone
            GetAllTimeZonesAsyncSummary,
            GetTimeZoneForTimeZoneIdAsyncSummary,
            GetTimeZoneForTimeZoneIdAsyncParameterDescriptionTimeZoneId,
            //UserDefinedFieldType
            GetAllUserDefinedFieldTypesAsyncSummary,
            GetUserDefinedFieldTypeForUserDefinedFieldTypeIDAsyncSummary,
            GetUserDefinedFieldTypeForUserDefinedFieldTypeIDAsyncParameterDescriptionUserDefinedFieldTypeID,
            #endregion

            #region For Resource API Controllers and Models - User
            //User
            GetAllUsersAsyncSummary,
            GetAllUsersAsyncAsyncParameterDescriptionCanRetrieveUserPhotos,
            GetUserForUserIdAsyncSummary,
            GetUserForUserIdAsyncParameterDescriptionUserId,
            GetUserForUserIdAsyncParameterDescriptionCanRetrieveUserPhoto,
            CreateUserAsyncSummary,
            CreateUserAsyncParameterDescriptionCreateUserModel,
            UpdateUserAsyncSummary,
            UpdateUserAsyncParameterDescriptionUpdateUserModel,
            InactivateUserAsyncSummary,
            InactivateUserAsyncParameterDescriptionInactivateUserModel,
            UpdateUserPasswordAsyncSummary,
            UpdateUserPasswordAsyncParameterDescriptionUpdateUserPasswordModel,
            //UserType
            GetAllUserTypesAsyncSummary,
            /// <summary>
            /// Order inside the enum carries no meaning. Here the parameter description comes
            /// before its summary with no effect on lookup.
            /// </summary>
            GetUserTypeForUserTypeIDAsyncParameterDescriptionUserTypeID,
            GetUserTypeForUserTypeIDAsyncSummary,
            #endregion

            #region For Validation for API Controllers Responding to Requests
            /// <summary>
            /// Whether a message takes placeholders is decided by its resource text. Callers must
            /// pick GetResourceString or GetFormattedResourceString to match that text.
            /// </summary>
            SeverityIDValueIsNotAssociatedWithAValidServiceLevelTerm,
            PasswordRequiresAlphaNumeric,
            PasswordRequiresMixedCase,
            PasswordSameAsPreviousPassword,
            PasswordTooShort,
            PasswordInvalid,
            #endregion

            #region For ASP.NET MVC
            /// <summary>
            /// The MVC_ prefix is only part of the key name. These entries are still read from
            /// whichever set the deployment argument selects, so a caller wanting the MVC set must
            /// pass MVC or Website.
            /// </summary>
            MVC_CrossGradeLicenseUpdateWithInadequateAgentLicensesTemplate,
            MVC_ErrorMessageForEmptyLicenseKey,
            MVC_ErrorMessageForInvalidLicenseKey,
            MVC_InformationMessageForFailedLicenseKeyUpdate,
            MVC_InformationMessageForSuccessfulLicenseKeyUpdate,
            #endregion

            #region Forward API Controllers - 23Apr2021
            /// <summary>
            /// These Summary and ParameterDescription keys pair with members such as
            /// CreateLocationAsyncNotes in ResourceTextFile. Those members are read by the
            /// text-file getters from a different set.
            /// </summary>
            CreateLocationAsyncSummary,
            CreateLocationAsyncParameterDescriptionCreateLocationModel,
            EntityIDIsNotUnique,
            UpdateLocationAsyncSummary,
            UpdateLocationAsyncParameterDescriptionUpdateLocationModel,
            CreateOrganizationAsyncSummary,
            CreateOrganizationAsyncParameterDescriptionCreateOrganizationModel,
            UpdateOrganizationAsyncSummary,
            UpdateOrganizationAsyncParameterDescriptionUpdateOrganizationModel,
            DeprecatedPropertyWarning,
            #endregion

            #region API v1 (parts 003-006)
            /// <summary>
            /// Keys in this group mix naming styles: upper snake case, RS_ prefixes and camel case.
            /// All are looked up exactly as written.
            /// </summary>
            ApiEntityCreateFailed,
            ApiFatalException,
            AttachmentEntityAttachmentIDDoesNotExist,
            AttachmentEntityCreatedByDoesNotExist,
            AttachmentEntityCreatedByUserDoesNotExist,
            AttachmentEntityIssueNumberDoesNotExist,
            AttachmentFileCouldNotBeLocatedOnLocalFileSystem,
            CANNOT_CREATE_INSTANCE_OF_ENTITY_TYPE_ERROR_TEXT,
            COLLECTION_NOT_FOUND_FOR,
            COLLECTION_SHOULD_NOT_BE_EMPTY,
            CreateAttachmentDTOFileContentLengthMustMatchFileSizeInBytes,
            CreateAttachmentDTOFileContentNullOrEmpty,
            CreateAttachmentDTOFileNameInvalidCharacters,
            CreateAttachmentDTOFileNameIsRequired,
            CreateAttachmentDTOIssueNumberIsRequired,
            CreateLocationAsync,
            CreateLocationAsync_ParameterDescription_createLocationDTO,
            CreateNoteParameterDescription,
            CreateNoteSummaryText,
            CreateRequestGenericErrorMessage,
            DTO_CANNOT_BE_NULL,
            DataModelNotFoundRulesetName,
            DataModel_QueryFailedInvalidParameter,
            DataModel_QueryFailedNoRecordsFoundForWhereClause,
            DataModel_QueryingDataModel,
            ENTITY_CREATION_FAILED_ERROR_TEXT,
            EmptyListRulesetName,
            EntityDTONullInstance,
            ErrorDuringEvaluationOfState,
            ErrorDuringQueryOfAllDataModels,
            ErrorException,
            FAILED_ENTITY_CREATION_MESSAGE,
            FAILED_ENTITY_QUERY_MESSAGE,
            FAILED_ENTITY_UPDATE_MESSAGE,
            FILTER_VALUE_NOT_PROVIDED,
            FetchDataModelRulesetName,
            FieldIsRequired,
            FieldIsRequiredAndFieldCannotContainOnlyEmptySpace,
            GetAllLocationsAsync,
            GetLocationForLocationIDAsync,
            INVALID_ARGUMENTS_PROVIDED,
            INVALID_OR_MISSING_KEY,
            INVALID_USER_USER_NOT_FOUND_ERROR_MESSAGE_TEXT,
            ISSUE_DOES_NOT_EXIST,
            ITEMS_FOR_ISSUE_NUMBER_NOT_FOUND_ERROR_TEXT,
            ITEM_FOR_ID_NOT_FOUND_ERROR_TEXT,
            InvalidCauseIDErrorMessage,
            InvalidContainingObjectType,
            InvalidParameter,
            InvalidValidationKey,
            IsRequired,
            IssueNoteRequired,
            MALFORMED_INPUT_PARAMETERS_TO_OPERATION,
            METHOD_RETURNED_0_DEFAULT,
            METHOD_RETURNED_EMPTY_DEFAULT,
            MODEL_IS_EMPTY,
            MSG_COULD_NOT_FIND_ANY_ITEMS_OF_TYPE_FORMAT,
            MSG_COULD_NOT_RETRIEVE_ALL_ITEMS_OF_TYPE_FORMAT,
            MSG_COULD_NOT_FIND_ITEM_WITH_ID_WITH_VALUE_AND_TYPE_FORMAT,
            RS_Could_not_find_a_matching_desired_item,
            RS_DataModelIsNull,
            RS_There_is_already_an_existing_LocationID,
            RS_Value_can_not_be_empty_or_less_than_one,
            RS_Value_can_not_be_empty_or_whitespace,
            RS_Value_is_not_allowed,
            RS_Value_length_can_not_exceed_value_allowed,
            MethodSummaryAttachmentsCreateAttachmentAsync,
            MethodSummaryAttachmentsGetAttachmentForAttachmentIDAsync,
            MethodSummaryAttachmentsGetAttachmentsForIssueNumberAsync,
            /// <summary>
            /// Members ending in 2 or 3 are separate keys, not numbered variants of one entry, and
            /// each needs its own resource.
            /// </summary>
            MethodSummaryAttachmentsGetAttachmentsForIssueNumberAsync2,
            MethodSummaryMenuItemGetDTOForEntityAsync,
            MethodSummaryMenuItemGetDTOForEntityWithIDAsync,
            MethodSummaryServiceLevelAgreementGetDTOForEntityAsync,
            MethodSummaryServiceLevelAgreementGetDTOForEntityWithIDAsync,
            MethodSummaryServiceLevelGetDTOForEntityAsync,
            MethodSummaryServiceLevelGetDTOForEntityWithIDAsync,
            MethodSummaryServiceLevelSeverityGetDTOForEntityAsync,
            MethodSummaryServiceLevelSeverityGetDTOForEntityWithIDAsync,
            ModelNull,
            ModelStateError,
            ModelValidationExceptionValueWasNull,
            NOTE_ID_CANNOT_BE_BLANK_ON_READ,
            NOTE_INVALID_ISSUE_NUMBER,
            NOTE_REACHED_MAXIMUM_CAPACITY,
            NO_RESULTS_FOR_ENTITY_LIST_QUERY_MESSAGE,
            NoDataModelsExist,
            NullModelReceivedOnRequest,
            OPERATION_PARAMETER_NOT_WITHIN_EXPECTED_RANGE_ERROR_TEXT,
            OrganizationIDMustBePositive,
            OrganizationModelNotNull,
            OrganizationNameBeUnique,
            ParameterDescriptionAttachmentsGetAttachmentForAttachmentIDAsync,
            ParameterDescriptionAttachmentsGetAttachmentForAttachmentIDAsync2,
            ParameterDescriptionAttachmentsGetAttachmentsForIssueNumberAsync,
            ParameterDescriptionAttachmentsGetAttachmentsForIssueNumberAsync2,
            ParameterDescriptionAttachmentsGetAttachmentsForIssueNumberAsync3,
            ParameterDescriptionEntityCreateForModelAsync,
            ParameterDescriptionMenuItemGetDTOForEntityWithIDAsync,
            ParameterDescriptionServiceLevelAgreementGetDTOForEntityWithIDAsync,
            ParameterDescriptionServiceLevelGetDTOForEntityWithIDAsync,
            PropertyCannotBeZeroLengthArray,
            PropertyDoesNotContainRequiredValues,
            PropertyFilled,
            PropertyValueInvalid,
            ReadAttachmentDTOAttachmentIDIsRequired,
            ReadNoteMethodSummary,
            ReadNoteNoteIDParameterDescription,
            ReadNotesForIssueMethodSummary,
            ReadNotesForIssueNumberIssueNumberParameterDescription,
            RecordNotFound,
            ReferenceData_WebAPI_BindingException_DataTypeIsValid_ButOutOfRangeForTargetParameter_UnknownError,
            ReferenceData_WebAPI_BindingException_DelimitedInput,
            ReferenceData_WebAPI_BindingException_InvalidDataType_AttemptedValue_ParameterName_AttemptedTypeName,
            RequestGenericErrorMessage,
            SPECIFIED_OPERATION_USING_DEPRECATED_PROPERTY_INFO_TEXT,
            UNABLE_TO_FETCH_ALL,
            USER_DOES_NOT_EXIST,
            UnableToCreateItems,
            UnableToGetEntity,
            UnableToUpdateEntity,
            UnexpectedModelType,
            UniqueUserid,
            UpdateLocationAsync,
            UpdateLocationAsync_ParameterDescription_updateLocationDTO,
            UserIDCannotBeBlank,
            UserIDDoesNotExist,
            UserNotAuthorizedForRole,
            VALUE_IS_INVALID,
            ValidationResultExceptionOccuredDuringRequestProcessingFailureText,
            ValidationResultNoObjectsCreatedInStoreFailureText,
            ValidationResultNoObjectsDeletedFromStoreFailureText,
            ValidationResultNoObjectsFoundForUpdateRequestFailureText,
            ValidationResultNoObjectsFoundInStoreText,
            ValidationResultNoObjectsUpdatedInStoreFailureText,
            ValidationResultPasswordIncorrectFormat,
            ValidationResultPasswordNoLower,
            ValidationResultPasswordNoNumber,
            ValidationResultPasswordNoUpper,
            ValidationResultPasswordRequired,
            errorMessageModelFullCollectionFormat,
            errorMessageNotesForIssueNumberCannotBeFound,
            errorMessageNotesLabelFull,
            errorMessagePriorityLabelFull,
            errorMessageUnableToCreateModelFormat,
            errorMessageUnableToRetrieveAllModelFormat,
            /// <summary>
            /// The final member has no trailing comma, so appending a member means adding a comma
            /// here first.
            /// </summary>
            error_msg_departmentid_required
            #endregion
        }
        #endregion

        /// <summary>
        /// Returns the raw text for the key, with any braces left untouched, or null when the
        /// selected set has no such entry. The deployment defaults to API, so MVC text is reached
        /// only by passing MVC or Website.
        /// </summary>
        public static string GetResourceString(ResourceString resourceStringIdentifier, ApplicationResourceDeployment applicationResourceDeployment = ApplicationResourceDeployment.API)
        {
            // The enum name becomes the key, and the selector is passed as an uncalled method
            // group so the helper can apply it to the deployment. For example,
            // (EntityDoesNotExist, MVC) reads the key EntityDoesNotExist from
            // ...Resources.MvcStringResources.
            return GetResourceAsTextForResourceIdentifier(
                resourceStringIdentifier.ToString(),
                GetStringResourcesBaseNameForCurrentExecutingAssembly,
                applicationResourceDeployment
            );
        }

        /// <summary>
        /// The optional deployment comes before the params array, so the second positional argument
        /// always binds to the deployment. Formatting values can be passed positionally only after
        /// an explicit deployment, and a literal 0 in that position converts to Unknown instead of
        /// becoming a format value.
        /// </summary>
        public static string GetFormattedResourceString(ResourceString resourceStringIdentifier, ApplicationResourceDeployment applicationResourceDeployment = ApplicationResourceDeployment.API, params object[] formattingText)
        {
            var resourceText = GetResourceAsTextForResourceIdentifier(
                resourceStringIdentifier.ToString(),
                GetStringResourcesBaseNameForCurrentExecutingAssembly,
                applicationResourceDeployment
            );

            // A missing key returns null instead of reaching String.Format, which would throw on a
            // null format. With text "{0} not found" and the argument "Issue", the result is
            // "Issue not found". A placeholder index beyond the supplied arguments raises
            // FormatException, and values are formatted with the current culture.
            return (resourceText == null) ? null : String.Format(resourceText, formattingText);
        }

        /// <summary>
        /// Identifies longer texts kept in the separate text-file sets, where only member names
        /// matter, as with ResourceString. Several names repeat ResourceString members without
        /// clashing, because they are read from other base names.
        /// </summary>
        public enum ResourceTextFile
        {
            #region For Resource API Controllers and Models - Attachment
            /// <summary>
            /// The key is the name alone, so placing a member under a given region has no effect on
            /// lookup.
            /// </summary>
            GetCurrentAPIMetadataNotes,
            CreateAttachmentAsyncNotes,
            GetAttachmentForAttachmentIDAsyncNotes,
            GetAttachmentsForIssueNumberAsyncNotes,
            GetAttachmentsInCompressedArchiveForIssueNumberAsyncNotes,
            #endregion

            #region For Resource API Controllers and Models - Cause
            GetAllCausesAsyncNotes,
            GetCauseForCauseIDAsyncNotes,
            #endregion

            #region For Resource API Controllers and Models - Class
            //Class
            GetAllClassesAsyncNotes,
            GetClassForClassIDAsyncNotes,
            #endregion

            #region For Resource API Controllers and Models - Department
            //Department
            GetDepartmentForDepartmentIDAsyncNotes,
            GetAllDepartmentsAsyncNotes,
            #endregion

            #region For Resource API Controllers and Models - Location
            //Location
            GetAllLocationsAsyncNotes,
            GetLocationForLocationIdAsyncNotes,
            #endregion

            #region For Resource API Controllers and Models - Issue
            //Issue
            CreateIssueAsyncNotes,
            GetIssueForIssueNumberAsyncNotes,
            GetIssuesForIssueNumbersAsyncNotes,
            UpdateIssueAsyncNotes,
            SearchIssuesAsyncNotes,
            //IssueType
            GetAllIssueTypesAsyncNotes,
            GetIssueTypeForIssueTypeIdAsyncNotes,
            //IssueSubType
            GetAllIssueSubTypesAsyncNotes,
            GetIssueSubTypeForIssueSubTypeIdAsyncNotes,
            //IssueSubType2
            GetAllIssueSubTypes2AsyncNotes,
            GetIssueSubType2ForIssueSubType2IdAsyncNotes,
            //IssueSubType3
            GetAllIssueSubTypes3AsyncNotes,
            GetIssueSubType3ForIssueSubType3IdAsyncNotes,
            //IssueSubType4
            GetAllIssueSubTypes4AsyncNotes,
            GetIssueSubType4ForIssueSubType4IdAsyncNotes,
            //MenuItem
            GetMenuItemForMenuItemIdAsyncNotes,
            GetAllMenuItemsAsyncNotes,
            //Note
            CreateNoteAsyncNotes,
            GetNoteForNoteIdAsyncNotes,
            GetNotesForIssueNumberAsyncNotes,
            //Organization
            GetAllOrganizationsAsyncNotes,
            GetOrganizationForOrganizationIdAsyncNotes,
            //Priority
            GetAllPrioritiesAsyncNotes,
            GetPriorityForPriorityIdAsyncNotes,
            //Project
            GetAllProjectsAsyncNotes,
            GetProjectForProjectIdAsyncNotes,
            //ServiceLevelAgreement
            GetAllServiceLevelAgreementsAsyncNotes,
            GetServiceLevelAgreementForServiceLevelAgreementIdAsyncNotes,
            //ServiceLevel
            GetAllServiceLevelsAsyncNotes,
            GetServiceLevelForServiceLevelIdAsyncNotes,
            //ServiceLevelSeverity
            GetAllServiceLevelSeveritiesAsyncNotes,
            GetServiceLevelSeverityForServiceLevelSeverityIdAsyncNotes,
            //ServiceLevelTerm
            GetAllServiceLevelTermsAsyncNotes,
            GetServiceLevelTermForServiceLevelTermIdAsyncNotes,
            //Substatus
            GetAllSubstatusesAsyncNotes,
            GetSubstatusForSubstatusIdAsyncNotes,
            //TimeZone
            GetAllTimeZonesAsyncNotes,
            GetTimeZoneForTimeZoneIdAsyncNotes,
            //UserDefinedFieldType
            GetAllUserDefinedFieldTypesAsyncNotes,
            GetUserDefinedFieldTypeForUserDefinedFieldTypeIDAsyncNotes,
            #endregion

            #region For Resource API Controllers and Models - User
            //User
            CreateUserAsyncNotes,
            UpdateUserAsyncNotes,
            UpdateUserPasswordAsyncNotes,
            GetAllUsersAsyncNotes,
            GetUserForUserIdAsyncNotes,
            InactivateUserAsyncNotes,
            //UserType
            GetAllUserTypesAsyncNotes,
            GetUserTypeForUserTypeIDAsyncNotes,
            #endregion

            #region Forward API Controllers - 23Apr2021
            CreateLocationAsyncNotes,
            UpdateLocationAsyncNotes,
            CreateOrganizationAsyncNotes,
            UpdateOrganizationAsyncNotes,
            #endregion

            #region API v1 (parts 003-006)
            /// <summary>
            /// These names also appear in ResourceString. Through GetResourceTextFileContents they
            /// read the text-file set; through GetResourceString they read the string set.
            /// </summary>
            CreateLocationAsync,
            CreateNoteImplementationNotesText,
            GetAllLocationsAsync,
            GetLocationForLocationIDAsync,
            MethodNotesAttachmentsCreateAttachmentAsync,
            MethodNotesAttachmentsGetAttachmentForAttachmentIDAsync,
            MethodNotesAttachmentsGetAttachmentsForIssueNumberAsync,
            MethodNotesAttachmentsGetAttachmentsForIssueNumberAsync2,
            MethodNotesMenuItemGetDTOForEntityAsync,
            MethodNotesMenuItemGetDTOForEntityWithIDAsync,
            MethodNotesServiceLevelAgreementGetDTOForEntityAsync,
            MethodNotesServiceLevelAgreementGetDTOForEntityWithIDAsync,
            MethodNotesServiceLevelGetDTOForEntityAsync,
            MethodNotesServiceLevelGetDTOForEntityWithIDAsync,
            MethodNotesServiceLevelSeverityGetDTOForEntityAsync,
            MethodNotesServiceLevelSeverityGetDTOForEntityWithIDAsync,
            ReadNoteImplementationNotesText,
            ReadNotesForIssueMethodImplementationNotesText,
            /// <summary>
            /// Every member needs a same-named entry in both text-file sets if both deployments are
            /// to find it; otherwise the lookup for the missing side returns null.
            /// </summary>
            UpdateLocationAsync
            #endregion
        }

        /// <summary>
        /// Returns the whole text stored under the key, read the same way as strings, or null when
        /// the key is absent from the chosen text-file set. ResourceManager.GetString throws
        /// InvalidOperationException if the stored entry is not a string.
        /// </summary>
        public static string GetResourceTextFileContents(ResourceTextFile resourceTextFileIdentifier, ApplicationResourceDeployment applicationResourceDeployment = ApplicationResourceDeployment.API)
        {
            return GetResourceAsTextForResourceIdentifier(
                resourceTextFileIdentifier.ToString(),
                GetTextResourcesBaseNameForCurrentExecutingAssembly,
                applicationResourceDeployment
            );
        }

        /// <summary>
        /// Binds arguments the same way as GetFormattedResourceString: supply the deployment before
        /// any formatting values. The whole file content is used as a format string, so literal
        /// braces in it must be doubled.
        /// </summary>
        public static string GetFormattedResourceTextFileContents(ResourceTextFile resourceTextFileIdentifier, ApplicationResourceDeployment applicationResourceDeployment = ApplicationResourceDeployment.API, params object[] formattingText)
        {
            string resourceText = GetResourceAsTextForResourceIdentifier(
                resourceTextFileIdentifier.ToString(),
                GetTextResourcesBaseNameForCurrentExecutingAssembly,
                applicationResourceDeployment
            );

            // Null passes through unformatted. Otherwise every {n} in the text needs a matching
            // argument, or String.Format throws.
            return (resourceText == null) ? null : String.Format(resourceText, formattingText);
        }

        /// <summary>
        /// Shared by all four getters: each caller supplies the key and a base-name selector, so
        /// one code path serves both resource families and both deployments. The getters always
        /// pass their own deployment, so this default is never relied on by them.
        /// </summary>
        private static string GetResourceAsTextForResourceIdentifier(
            string resourceIdentifier, 
            Func<ApplicationResourceDeployment, string> resourceBaseNameGeneratorFunc, 
            ApplicationResourceDeployment applicationResourceDeployment = ApplicationResourceDeployment.API
        )
        {
            // Builds a new ResourceManager on each call over the base name the selector returns
            // and the lazily resolved assembly. For example, a ResourceTextFile lookup with
            // Website resolves to ...Resources.MvcTextFileResources.
            var resourceManager = new ResourceManager(resourceBaseNameGeneratorFunc.Invoke(applicationResourceDeployment), _currentExecutingAssemblyLazyInitializer.Value);
            // GetString uses the current thread's UI culture and falls back through parent
            // cultures to the neutral resources. It returns null for an unknown key and throws
            // MissingManifestResourceException when no resource set exists for the base name.
            return resourceManager.GetString(resourceIdentifier);
        }

        /// <summary>
        /// Called only from the static field initializers, so it runs once per base name during
        /// type initialization.
        /// </summary>
        private static string GenerateFullResourceName(ResourceBaseNames baseName)
        {
            // GetCurrentMethod().DeclaringType is this class, so its namespace,
            // Obverel.Resources.Globalization, prefixes the name. The enum argument formats as its
            // member name, giving for example
            // Obverel.Resources.Globalization.Resources.MvcTextFileResources. Moving the class to
            // another namespace changes every base name, and the embedded resource names would
            // then have to change with it.
            return String.Format("{0}.Resources.{1}", MethodBase.GetCurrentMethod().DeclaringType.Namespace, baseName);
        }
    }
}
