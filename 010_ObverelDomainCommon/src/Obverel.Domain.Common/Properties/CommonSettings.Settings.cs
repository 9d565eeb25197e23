/*
 * Exposes the common layer's settings through one shared, synchronized instance. Each property
 * reads ApplicationSettingsBase's indexer under its own name, taken by nameof, so renaming a
 * property changes the key it is looked up by and the configuration entry must be renamed with it.
 * The properties have no setters, so values change only through configuration. A default string
 * that cannot be converted to the property's type fails when that setting is read.
 */
using System.Configuration;
using System.Data;

namespace Obverel.Domain.Common.Properties
{
    /// <summary>
    /// Application settings of the common layer: each is read from the application's configuration
    /// (applicationSettings section) and falls back to the default written here.
    /// </summary>
    public sealed partial class CommonSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access to its values is thread-safe; it is
        /// created once, when the class is first used.
        /// </summary>
        private static readonly CommonSettings _defaultInstance = (CommonSettings)Synchronized(new CommonSettings());

        /// <summary>
        /// Default returns that same wrapped instance on every call.
        /// </summary>
        public static CommonSettings Default => _defaultInstance;

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"")]
        public string APIAuthorizationBypassIPAddresses => (string)this[nameof(APIAuthorizationBypassIPAddresses)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"")]
        public string APIAuthorizationBypassReferrers => (string)this[nameof(APIAuthorizationBypassReferrers)];

        /// <summary>
        /// The string default "8" is converted to int, and a configured value must also parse as an
        /// integer.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"8")]
        public int APIConcurrentDictionaryConcurrencyLevel => (int)this[nameof(APIConcurrentDictionaryConcurrencyLevel)];

        /// <summary>
        /// The default is a complete connection string, naming a database with integrated security
        /// and TrustServerCertificate set, rather than the name of one.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"Server=127.0.0.1;Database=Obverel;Integrated Security=True;TrustServerCertificate=True")]
        public string APIDatabaseConnectionStringName => (string)this[nameof(APIDatabaseConnectionStringName)];

        /// <summary>
        /// APIDefaultVersion and APIVersions both default to v1, while the version number settings
        /// further down hold the same version as 1, once as int and once as string.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"v1")]
        public string APIDefaultVersion => (string)this[nameof(APIDefaultVersion)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"API")]
        public string APIEffectiveUserID => (string)this[nameof(APIEffectiveUserID)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"")]
        public string APIErrorLoggingLoggerName => (string)this[nameof(APIErrorLoggingLoggerName)];

        /// <summary>
        /// The value is in seconds, so the default 300 is five minutes.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"300")]
        public int APIKeyCacheTimeoutInSeconds => (int)this[nameof(APIKeyCacheTimeoutInSeconds)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"APIKey")]
        public string APIKeyParameterName => (string)this[nameof(APIKeyParameterName)];

        /// <summary>
        /// The initial size of 1000 is one hundredth of the 100000 maximum below; the request
        /// signature pair has the same defaults.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"1000")]
        public int APIRequestIDCollectionInitialSize => (int)this[nameof(APIRequestIDCollectionInitialSize)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100000")]
        public int APIRequestIDCollectionMaximumSize => (int)this[nameof(APIRequestIDCollectionMaximumSize)];

        /// <summary>
        /// The after offset is +300 seconds and the before offset -300, equal in size and opposite
        /// in sign.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"300")]
        public int APIRequestReplayAfterTimeOffsetInSeconds => (int)this[nameof(APIRequestReplayAfterTimeOffsetInSeconds)];

        /// <summary>
        /// The default string -300 parses to the negative int -300.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"-300")]
        public int APIRequestReplayBeforeTimeOffsetInSeconds => (int)this[nameof(APIRequestReplayBeforeTimeOffsetInSeconds)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"1000")]
        public int APIRequestSignatureCollectionInitialSize => (int)this[nameof(APIRequestSignatureCollectionInitialSize)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100000")]
        public int APIRequestSignatureCollectionMaximumSize => (int)this[nameof(APIRequestSignatureCollectionMaximumSize)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"1")]
        public int APIRequestURISegmentIndexForVersion => (int)this[nameof(APIRequestURISegmentIndexForVersion)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"APIVersion")]
        public string APIVersionPropertyNameForActionDescriptor => (string)this[nameof(APIVersionPropertyNameForActionDescriptor)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"v1")]
        public string APIVersions => (string)this[nameof(APIVersions)];

        /// <summary>
        /// The default is a regex character class matching any single character other than ASCII
        /// letters, digits, underscore, hyphen, dot, parentheses and space; the verbatim string
        /// keeps its backslashes as regex escapes.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[^A-Za-z0-9_\-\.\(\) ]")]
        public string AttachmentFilenameCharacterReplacementRegEx => (string)this[nameof(AttachmentFilenameCharacterReplacementRegEx)];

        /// <summary>
        /// A composite format string for string.Format with one argument; applied to a DateTime it
        /// yields 17 digits, year through milliseconds, with no separators.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"{0:yyyyMMddHHmmssfff}")]
        public string AttachmentStorageFilenameDatetimePattern => (string)this[nameof(AttachmentStorageFilenameDatetimePattern)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"_")]
        public string AttachmentStorageFilenameNamePartDelimiter => (string)this[nameof(AttachmentStorageFilenameNamePartDelimiter)];

        /// <summary>
        /// AttachmentsRootFilePath and UserPhotoImagesRootFilePath default to bare folder names
        /// with no drive or leading separator, so as paths they are relative.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"attachments")]
        public string AttachmentsRootFilePath => (string)this[nameof(AttachmentsRootFilePath)];

        /// <summary>
        /// These settings supply string cache keys; two elements cached under the same key share
        /// one entry, so each key must stay distinct from the other keys used in the same cache.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"ObverelAPIKey")]
        public string CacheKeyForObveRelAPIKey => (string)this[nameof(CacheKeyForObveRelAPIKey)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"UserExecutionContextValid")]
        public string CacheKeyForUserExecutionContextValid => (string)this[nameof(CacheKeyForUserExecutionContextValid)];

        /// <summary>
        /// Boolean defaults are parsed by the bool converter, which accepts True and False in any
        /// letter case.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"True")]
        public bool CanRetrieveAttachmentsConcurrently => (bool)this[nameof(CanRetrieveAttachmentsConcurrently)];

        /// <summary>
        /// Each transaction retry setting pairs an attempt count (default 3) with a delay in
        /// milliseconds (default 100); the two are read separately and can be configured
        /// independently.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100")]
        public int CreateAttachmentTransactionRetryDelayInMilliseconds => (int)this[nameof(CreateAttachmentTransactionRetryDelayInMilliseconds)];

        /// <summary>
        /// The configuration key is this property's name exactly as spelled here.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"3")]
        public int CreateAttachmentTranscationRetryAttempts => (int)this[nameof(CreateAttachmentTranscationRetryAttempts)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"3")]
        public int CreateIssueTransactionRetryAttempts => (int)this[nameof(CreateIssueTransactionRetryAttempts)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100")]
        public int CreateIssueTransactionRetryDelayInMilliseconds => (int)this[nameof(CreateIssueTransactionRetryDelayInMilliseconds)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"3")]
        public int CreateNoteTransactionRetryAttempts => (int)this[nameof(CreateNoteTransactionRetryAttempts)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100")]
        public int CreateNoteTransactionRetryDelayInMilliseconds => (int)this[nameof(CreateNoteTransactionRetryDelayInMilliseconds)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"3")]
        public int CreateUserTransactionRetryAttempts => (int)this[nameof(CreateUserTransactionRetryAttempts)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100")]
        public int CreateUserTransactionRetryDelayInMilliseconds => (int)this[nameof(CreateUserTransactionRetryDelayInMilliseconds)];

        /// <summary>
        /// CurrentAPIVersionNumber is an int while CurrentAPIVersionNumberText holds the same
        /// default as a string; changing one in configuration does not change the other.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"1")]
        public int CurrentAPIVersionNumber => (int)this[nameof(CurrentAPIVersionNumber)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"1")]
        public string CurrentAPIVersionNumberText => (string)this[nameof(CurrentAPIVersionNumberText)];

        /// <summary>
        /// The default includes the leading dot.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@".png")]
        public string DefaultUserPhotoFileExtension => (string)this[nameof(DefaultUserPhotoFileExtension)];

        /// <summary>
        /// The negative lookahead makes this pattern match any string that does not begin with
        /// elmah; matching is case-sensitive unless the caller sets RegexOptions.IgnoreCase.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"^(?!elmah).*$")]
        public string ELMAHPathExclusionConstraint => (string)this[nameof(ELMAHPathExclusionConstraint)];

        /// <summary>
        /// Of the boolean settings, only EnableResponseCompression and
        /// CanRetrieveAttachmentsConcurrently default to True; all others default to False.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"False")]
        public bool EnableDatabaseCommandInterception => (bool)this[nameof(EnableDatabaseCommandInterception)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"False")]
        public bool EnableELMAHErrorLogging => (bool)this[nameof(EnableELMAHErrorLogging)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"False")]
        public bool EnableRequestLoggingFilter => (bool)this[nameof(EnableRequestLoggingFilter)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"True")]
        public bool EnableResponseCompression => (bool)this[nameof(EnableResponseCompression)];

        /// <summary>
        /// A plain integer; the int converter rejects a non-numeric configured value when the
        /// setting is read.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"8")]
        public int ExecutionContextMethodID => (int)this[nameof(ExecutionContextMethodID)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"0")]
        public int GenericTraceSourceEventID => (int)this[nameof(GenericTraceSourceEventID)];

        /// <summary>
        /// Stored procedure name defaults are schema-qualified and bracket-quoted, as in
        /// [dbo].[GetNoteForNoteID].
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[GetNoteForNoteID]")]
        public string GetNoteForNoteIDStoredProcedureName => (string)this[nameof(GetNoteForNoteIDStoredProcedureName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[GetNotesForIssueNumber]")]
        public string GetNotesForIssueNumberStoredProcedureName => (string)this[nameof(GetNotesForIssueNumberStoredProcedureName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[GetStoredProcedureParameters]")]
        public string GetStoredProcedureParametersStoredProcedureName => (string)this[nameof(GetStoredProcedureParametersStoredProcedureName)];

        /// <summary>
        /// The four header name defaults share a common prefix; HTTP header names are
        /// case-insensitive, so configured values differing only in case name the same header.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"X-Obverel-API-Authorization-Logging")]
        public string HTTPRequestHeaderNameForAPIAuthorizationEnableLogging => (string)this[nameof(HTTPRequestHeaderNameForAPIAuthorizationEnableLogging)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"X-Obverel-API-Authorization")]
        public string HTTPRequestHeaderNameForAPIAuthorizationHeader => (string)this[nameof(HTTPRequestHeaderNameForAPIAuthorizationHeader)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"X-Obverel-API-Request-ID")]
        public string HTTPRequestHeaderNameForAPIRequestID => (string)this[nameof(HTTPRequestHeaderNameForAPIRequestID)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"X-Obverel-API-Timestamp")]
        public string HTTPRequestHeaderNameForAPITimestampHeader => (string)this[nameof(HTTPRequestHeaderNameForAPITimestampHeader)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[InactivateUser]")]
        public string InactivateUserStoredProcedureName => (string)this[nameof(InactivateUserStoredProcedureName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"3")]
        public int InactivateUserTransactionRetryAttempts => (int)this[nameof(InactivateUserTransactionRetryAttempts)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100")]
        public int InactivateUserTransactionRetryDelayInMilliseconds => (int)this[nameof(InactivateUserTransactionRetryDelayInMilliseconds)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"False")]
        public bool IncludeExceptionDetails => (bool)this[nameof(IncludeExceptionDetails)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[InsertAttachmentForIssue]")]
        public string InsertAttachmentForIssueStoredProcedureName => (string)this[nameof(InsertAttachmentForIssueStoredProcedureName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[InsertIssue]")]
        public string InsertIssueStoredProcedureName => (string)this[nameof(InsertIssueStoredProcedureName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[InsertNoteWithChunking]")]
        public string InsertNoteWithChunkingStoredProcedureName => (string)this[nameof(InsertNoteWithChunkingStoredProcedureName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[InsertUser]")]
        public string InsertUserStoredProcedureName => (string)this[nameof(InsertUserStoredProcedureName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"1000000")]
        public int MaximumCharacterCountForNoteText => (int)this[nameof(MaximumCharacterCountForNoteText)];

        /// <summary>
        /// 600 seconds is ten minutes, twice the 300-second API key cache timeout.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"600")]
        public int StoredProcedureDefinitionCacheTimeInSeconds => (int)this[nameof(StoredProcedureDefinitionCacheTimeInSeconds)];

        /// <summary>
        /// Also 600 seconds, like the stored procedure definition cache time, but read from its own
        /// key.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"600")]
        public int SwaggerConfigurationCacheTimeInSeconds => (int)this[nameof(SwaggerConfigurationCacheTimeInSeconds)];

        /// <summary>
        /// The string ReadCommitted is converted to System.Data.IsolationLevel by the enum
        /// converter, so a configured value must be an IsolationLevel member name or its number;
        /// every isolation level setting here defaults to ReadCommitted.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"ReadCommitted")]
        public IsolationLevel TransactionIsolationLevelForCreateAttachment => (IsolationLevel)this[nameof(TransactionIsolationLevelForCreateAttachment)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"ReadCommitted")]
        public IsolationLevel TransactionIsolationLevelForCreateIssue => (IsolationLevel)this[nameof(TransactionIsolationLevelForCreateIssue)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"ReadCommitted")]
        public IsolationLevel TransactionIsolationLevelForCreateNote => (IsolationLevel)this[nameof(TransactionIsolationLevelForCreateNote)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"ReadCommitted")]
        public IsolationLevel TransactionIsolationLevelForCreateUser => (IsolationLevel)this[nameof(TransactionIsolationLevelForCreateUser)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"ReadCommitted")]
        public IsolationLevel TransactionIsolationLevelForInactivateUser => (IsolationLevel)this[nameof(TransactionIsolationLevelForInactivateUser)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"ReadCommitted")]
        public IsolationLevel TransactionIsolationLevelForUpdateIssue => (IsolationLevel)this[nameof(TransactionIsolationLevelForUpdateIssue)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"ReadCommitted")]
        public IsolationLevel TransactionIsolationLevelForUpdateUser => (IsolationLevel)this[nameof(TransactionIsolationLevelForUpdateUser)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[UpdateIssue]")]
        public string UpdateIssueStoredProcedureName => (string)this[nameof(UpdateIssueStoredProcedureName)];

        /// <summary>
        /// The update operations use the same 3-attempt, 100 ms defaults as the create operations.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"3")]
        public int UpdateIssueTransactionRetryAttempts => (int)this[nameof(UpdateIssueTransactionRetryAttempts)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100")]
        public int UpdateIssueTransactionRetryDelayInMilliseconds => (int)this[nameof(UpdateIssueTransactionRetryDelayInMilliseconds)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[UpdateUser]")]
        public string UpdateUserStoredProcedureName => (string)this[nameof(UpdateUserStoredProcedureName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"3")]
        public int UpdateUserTransactionRetryAttempts => (int)this[nameof(UpdateUserTransactionRetryAttempts)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100")]
        public int UpdateUserTransactionRetryDelayInMilliseconds => (int)this[nameof(UpdateUserTransactionRetryDelayInMilliseconds)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"userphotos")]
        public string UserPhotoImagesRootFilePath => (string)this[nameof(UserPhotoImagesRootFilePath)];

        /// <summary>
        /// The default is four comma-separated values with no spaces; a configured value is
        /// returned unchanged as one string, keeping whatever spacing it is given.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"IssueView,IssueSubmit,Dashboard,IssueHub")]
        public string ValidRedirectToOptionValues => (string)this[nameof(ValidRedirectToOptionValues)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[ValidateExistenceOfEntities]")]
        public string ValidateExistenceOfEntitiesStoredProcedureName => (string)this[nameof(ValidateExistenceOfEntitiesStoredProcedureName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[ValidateUserData]")]
        public string ValidateUserDataStoredProcedureName => (string)this[nameof(ValidateUserDataStoredProcedureName)];

        /// <summary>
        /// These three generator settings default to 3 attempts, 100 ms between attempts and a 5000
        /// ms (five second) timeout.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"100")]
        public int ValidateUserExecutionContextHandlerCacheGeneratorDelayInMillisecondsBetweenRetryAttempts => (int)this[nameof(ValidateUserExecutionContextHandlerCacheGeneratorDelayInMillisecondsBetweenRetryAttempts)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"3")]
        public int ValidateUserExecutionContextHandlerCacheGeneratorMaxRetryAttempts => (int)this[nameof(ValidateUserExecutionContextHandlerCacheGeneratorMaxRetryAttempts)];

        [ApplicationScopedSetting]
        [DefaultSettingValue(@"5000")]
        public int ValidateUserExecutionContextHandlerCacheGeneratorTimeoutInMilliseconds => (int)this[nameof(ValidateUserExecutionContextHandlerCacheGeneratorTimeoutInMilliseconds)];

        /// <summary>
        /// Like the other procedure names, this default is schema-qualified and bracket-quoted, and
        /// the name of its parameter is configured separately just below.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"[dbo].[ValidateUserExecutionContext]")]
        public string ValidateUserExecutionContextStoredProcedureName => (string)this[nameof(ValidateUserExecutionContextStoredProcedureName)];

        /// <summary>
        /// The parameter name default has no @ prefix.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue(@"UserID")]
        public string ValidateUserExecutionContextStoredProcedureParameterNameForUserID => (string)this[nameof(ValidateUserExecutionContextStoredProcedureParameterNameForUserID)];
    }
}
