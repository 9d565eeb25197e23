/*
 * Builds, validates, stores and reloads issue attachments, keeping each row in the database and
 * each file's bytes under a configured root folder. Creation runs inside a read-committed
 * TransactionScope. It fills in a missing date and size, derives a storage file name from the
 * creation date and a cleaned file name, and inserts the row through a stored procedure in a retry
 * loop. Only after that does it write the bytes. Reading maps the entity to a ReadAttachmentDTO
 * and rebuilds it, which first checks that the stored file exists and can then load the file's
 * bytes and size. Validation is driven by a ValidationContext value, and each context checks its
 * own set of fields and database existence results.
 */
using AutoMapper;
using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Models.AttachmentModels;
using Obverel.API.Data.Models.Repository;
using Obverel.BusinessLogic;
using Obverel.Domain.Common.AsynchronousFileIo;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Validation;
using Obverel.DataModels.DTOs;
using Obverel.Resources.Globalization;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Transactions;
using static Obverel.Domain.Common.Reflection.StaticReflection;
using System.Collections.Generic;

namespace Obverel.DataModels
{
    /// <summary>
    /// Represents an <see cref="AttachmentDataModelBuilder"/>.
    /// </summary>
    public class AttachmentDataModelBuilder : DataModelBuilderBase<ReadAttachmentDTO, Attachment>
    {
        #region Constants

        /// <summary>
        /// Shared by every create call and applied to the ambient TransactionScope opened in
        /// CreateEntityModelFromDataModelAsync; the stored procedure's unit of work is given its
        /// own isolation level from a setting.
        /// </summary>
        private static readonly TransactionOptions _transactionOptions =
            new TransactionOptions()
            {
                IsolationLevel = IsolationLevel.ReadCommitted
            };

        /// <summary>
        /// Member names read from the DTO by lambda. They are reported as the property name on
        /// validation errors, and the AttachmentID name is also used to read the insert procedure's
        /// output parameter.
        /// </summary>
        private static readonly string _readAttachmentDTOAttachmentIDPropertyName =
            GetMemberName<ReadAttachmentDTO>(x => x.AttachmentID);

        private static readonly string _readAttachmentDTOCreatedByPropertyName =
            GetMemberName<ReadAttachmentDTO>(x => x.CreatedBy);

        private static readonly string _readAttachmentDTOCreatedDatePropertyName =
            GetMemberName<ReadAttachmentDTO>(x => x.CreatedDate);

        private static readonly string _readAttachmentDTOFileContentPropertyName =
            GetMemberName<ReadAttachmentDTO>(x => x.FileContent);

        private static readonly string _readAttachmentDTOFileNamePropertyName =
            GetMemberName<ReadAttachmentDTO>(x => x.FileName);

        private static readonly string _readAttachmentDTOIssueNumberPropertyName =
            GetMemberName<ReadAttachmentDTO>(x => x.IssueNumber);

        /// <summary>
        /// These names double as parameter keys in the insert procedure call, so each must match a
        /// parameter of that procedure.
        /// </summary>
        private static readonly string _createAttachmentDTOIssueNumberPropertyName =
            GetMemberName<CreateAttachmentDTO>(x => x.IssueNumber);

        private static readonly string _createAttachmentDTOFileNamePropertyName =
            GetMemberName<CreateAttachmentDTO>(x => x.FileName);

        private static readonly string _createAttachmentDTOFileSizeInBytesPropertyName =
            GetMemberName<CreateAttachmentDTO>(x => x.FileSizeInBytes);

        private static readonly string _createAttachmentDTOCreatedByPropertyName =
            GetMemberName<CreateAttachmentDTO>(x => x.CreatedBy);

        private static readonly string _createAttachmentDTOCreatedDatePropertyName =
            GetMemberName<CreateAttachmentDTO>(x => x.CreatedDate);

        /// <summary>
        /// Insert procedure parameters with no counterpart on CreateAttachmentDTO, so their names
        /// are spelled out here.
        /// </summary>
        private const string _createAttachmentStoredProcedureInputParameterNameForStorageFileName = "StorageFileName";

        private const string _createAttachmentStoredProcedureInputParameterNameForIsPrivate = "IsPrivate";

        #endregion

        #region Fields

        /// <summary>
        /// Backing fields for the lazily built regexes below; being static, one instance serves
        /// every builder in the process.
        /// </summary>
        private static Regex _fileNameCharacterReplacementRegEx;

        private static Regex _fileNameIllegalCharactersRegEx;

        #endregion

        #region Properties

        /// <summary>
        /// Built on first use from a configured pattern; GenerateUniqueStorageFileName replaces its
        /// matches in a file name with the storage name delimiter. RegexOptions.Compiled pays a
        /// one-time build cost for faster matching on later calls.
        /// </summary>
        private static Regex FileNameCharacterReplacementRegEx
        {
            get
            {
                return _fileNameCharacterReplacementRegEx ??
                    (_fileNameCharacterReplacementRegEx =
                        new Regex(CommonSettings.Default.AttachmentFilenameCharacterReplacementRegEx,
                            RegexOptions.Compiled));
            }
        }

        private static Regex FileNameIllegalCharactersRegEx
        {
            get
            {
                if (_fileNameIllegalCharactersRegEx == null)
                {
                    // The set comes from the running platform, so the rejected characters can
                    // differ between operating systems.
                    var invalidFileNameChars = Path.GetInvalidFileNameChars();
                    // Regex.Escape escapes pattern metacharacters, and the surrounding brackets
                    // turn the result into a character class that matches any single invalid
                    // character; one match anywhere fails the name rule in ValidateDataModelAsync.
                    _fileNameIllegalCharactersRegEx =
                        new Regex($"[{Regex.Escape(new string(invalidFileNameChars))}]", RegexOptions.Compiled);
                }

                return _fileNameIllegalCharactersRegEx;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of <see cref="AttachmentDataModelBuilder"/>
        /// </summary>
        public AttachmentDataModelBuilder(
            IDataModelBuilderDependencyContainer<Attachment> dataModelBuilderDependencyContainer,
            IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper)
        {
        }

        #endregion

        #region Methods - Private

        /// <summary>
        /// Generates the local file system path regarding where the attachment file content should be written.
        /// </summary>
        /// <param name="attachmentDTO">The attachment</param>
        /// <returns>The file path.</returns>
        private string GenerateAttachmentFilePath(AttachmentDTOPropertiesBase attachmentDTO)
        {
            // A ReadAttachmentDTO already carries the name the file was stored under, so the path
            // is rebuilt from it. Any other DTO gets a freshly generated name, which also rewrites
            // its FileName as a side effect.
            string regardingFileName =
                attachmentDTO is ReadAttachmentDTO readAttachmentDTO ?
                    readAttachmentDTO.StorageFileName :
                    GenerateUniqueStorageFileName(attachmentDTO);

            // If the second argument to Path.Combine is rooted, Path.Combine drops the configured
            // root, so the storage name must stay relative for the file to land under the
            // attachments folder.
            return Path.Combine(CommonSettings.Default.AttachmentsRootFilePath, regardingFileName);
        }

        /// <summary>
        /// Reads the attachment file content bytes and determines the file size based on the file content length.
        /// </summary>
        private async Task ReadFileContentAndFileSizeAsync(ReadAttachmentDTO attachmentDTO)
        {
            // A null DTO leaves nothing to fill, so the call simply returns.
            if (attachmentDTO != null)
            {
                var filePath = this.GenerateAttachmentFilePath(attachmentDTO);
                // In both RebuildAsync overloads this runs only after Rebuild validation has
                // confirmed that the file exists at this path.
                attachmentDTO.FileContent =
                    await AsynchronousFileIO.ReadBytesFromFileAsync(filePath);

                // The size comes from the bytes actually read, not from the database row; a null
                // result gives 0.
                attachmentDTO.FileSizeInBytes = attachmentDTO.FileContent != null ? attachmentDTO.FileContent.Length : 0;
            }
        }

        /// <summary>
        /// Writes the attachment file content bytes to the local file system.
        /// </summary>
        private async Task WriteFileContentAsync(CreateAttachmentDTO attachmentDTO)
        {
            // A null DTO or null content writes nothing and returns without error.
            if (attachmentDTO != null && attachmentDTO.FileContent != null)
            {
                // For a CreateAttachmentDTO this generates the storage name again from CreatedDate
                // and FileName. It equals the name sent to the insert procedure as long as
                // CreatedDate is unchanged and applying the replacement regex to an already
                // replaced name changes nothing.
                var filePath = this.GenerateAttachmentFilePath(attachmentDTO);

                // Asks for FileMode.CreateNew, the .NET mode that fails instead of overwriting a
                // file that already exists at the path.
                await AsynchronousFileIO.WriteBytesToFileAsync(
                    filePath: filePath,
                    fileContent: attachmentDTO.FileContent,
                    fileMode: FileMode.CreateNew);
            }
        }

        /// <summary>
        /// Generates a unique storge filename from the attachment's creation date, storage filename datetime pattern, storage filename name part delimiter, and filename.
        /// </summary>
        /// <param name="attachmentDTO">The attachment.</param>
        /// <returns>The unique stortage filename.</returns>
        private string GenerateUniqueStorageFileName(AttachmentDTOPropertiesBase attachmentDTO)
        {
            // Mutates the DTO by turning every regex match in FileName into the delimiter, and
            // callers then map and store this changed name. For example, if the pattern matched
            // spaces and the delimiter were "_", "my report.pdf" would become "my_report.pdf".
            attachmentDTO.FileName =
                FileNameCharacterReplacementRegEx.Replace(attachmentDTO.FileName, CommonSettings.Default.AttachmentStorageFilenameNamePartDelimiter);

            // The configured pattern is a composite format string applied to CreatedDate, followed
            // by the delimiter and the cleaned name; continuing the example, a formatted date of
            // "T" gives "T_my_report.pdf". A null CreatedDate formats as an empty string, so
            // creation sets the date before calling this.
            return $"{string.Format(CommonSettings.Default.AttachmentStorageFilenameDatetimePattern, attachmentDTO.CreatedDate)}{CommonSettings.Default.AttachmentStorageFilenameNamePartDelimiter}{attachmentDTO.FileName}";
        }

        /// <summary>
        /// Validates that the attachment's [AttachmentID], [IssueNumber], and [CreatedBy] exist.
        /// </summary>
        /// <param name="attachmentDTO">The attachment.</param>
        /// <param name="validationResults">The results to append validation errors to.</param>
        /// <param name="shouldCheckAttachmentID">A value indicating if [AttachmentID] should be checked.</param>
        /// <param name="shouldCheckIssueNumber">A value indicating if [IssueNumber] should be checked.</param>
        /// <param name="shouldCheckCreatedByUser">A value indicating if [CreatedBy] should be checked.</param>
        /// <param name="shouldCheckCreatedByUserIsActive">A value indicating if the [CreatedBy] user should be validated to see if it is active or not.</param>
        private async Task<bool> ValidateAttachmentEntityIDsExist(
            dynamic attachmentDTO,
            DTOValidationResults validationResults,
            bool shouldCheckAttachmentID,
            bool shouldCheckIssueNumber,
            bool shouldCheckCreatedByUser,
            bool shouldCheckCreatedByUserIsActive)
        {
            // Stays null when no lookup is requested; the final expression then never reads it,
            // because every flag is false.
            EntityExistenceCheckResults entityExistenceCheckResults = null;

            // The active-user flag alone starts no lookup. With only that flag set, the results
            // stay null and the else branch below throws.
            if (shouldCheckAttachmentID || shouldCheckIssueNumber || shouldCheckCreatedByUser)
            {
                // Only the requested IDs are copied. Because attachmentDTO is dynamic, each member
                // is resolved at runtime, and a missing member throws a binder exception only when
                // its flag is on.
                var existenceCheckParameters =
                    new EntityExistenceCheckParametersModel();

                if (shouldCheckIssueNumber)
                {
                    existenceCheckParameters.IssueNumber = attachmentDTO.IssueNumber;
                }

                if (shouldCheckAttachmentID)
                {
                    existenceCheckParameters.AttachmentID = attachmentDTO.AttachmentID;
                }

                if (shouldCheckCreatedByUser)
                {
                    existenceCheckParameters.UserID = attachmentDTO.CreatedBy;
                }

                if (shouldCheckCreatedByUserIsActive)
                {
                    existenceCheckParameters.IsUserIDActive = true;
                }

                // One call answers all requested checks; the flags in its result are read below.
                entityExistenceCheckResults = await this.ValidateExistence(existenceCheckParameters);
            }

            // Each failed check adds its own error, so one call can report several problems at
            // once.
            if (entityExistenceCheckResults != null)
            {
                if (shouldCheckAttachmentID && entityExistenceCheckResults.DoesAttachmentIDExist == false)
                {
                    validationResults.ValidationResults.Add(
                        new DTOValidationResult(
                            category: DTOValidationResult.Categories.InvalidEntity,
                            severity: DTOValidationResult.Severities.Error,
                            resourceString: ApplicationResourceManager.ResourceString.AttachmentEntityAttachmentIDDoesNotExist,
                            formattingText: attachmentDTO.AttachmentID.ToString()));
                }

                if (shouldCheckIssueNumber && entityExistenceCheckResults.DoesIssueNumberExist == false)
                {
                    validationResults.ValidationResults.Add(
                        new DTOValidationResult(
                            category: DTOValidationResult.Categories.InvalidEntity,
                            severity: DTOValidationResult.Severities.Error,
                            resourceString: ApplicationResourceManager.ResourceString.AttachmentEntityIssueNumberDoesNotExist,
                            formattingText: attachmentDTO.IssueNumber.ToString()));
                }

                // Unlike the attachment and issue errors, the two user errors pass the CreatedBy
                // property name as formatting text, not the user's value.
                if (shouldCheckCreatedByUser && entityExistenceCheckResults.DoesUserIDExist == false)
                {
                    validationResults.ValidationResults.Add(
                        new DTOValidationResult(
                            category: DTOValidationResult.Categories.InvalidEntity,
                            severity: DTOValidationResult.Severities.Error,
                            resourceString: ApplicationResourceManager.ResourceString.AttachmentEntityCreatedByDoesNotExist,
                            formattingText: new string[] { _readAttachmentDTOCreatedByPropertyName }));
                }

                if (shouldCheckCreatedByUserIsActive && entityExistenceCheckResults.IsUserIDActive == false)
                {
                    validationResults.ValidationResults.Add(
                        new DTOValidationResult(
                             category: DTOValidationResult.Categories.InvalidEntity,
                             severity: DTOValidationResult.Severities.Error,
                             resourceString: ApplicationResourceManager.ResourceString.AttachmentEntityCreatedByUserDoesNotExist,
                             formattingText: new string[] { _readAttachmentDTOCreatedByPropertyName }));
                }
            }
            else if (shouldCheckAttachmentID || shouldCheckIssueNumber || shouldCheckCreatedByUser || shouldCheckCreatedByUserIsActive)
            {
                // Reached when a check was requested but no results object came back, including
                // the case where only the active-user flag is set and no lookup ran.
                throw new ModelValidationException(
                    ApplicationResourceManager.GetFormattedResourceString(
                        ApplicationResourceManager.ResourceString.ModelValidationExceptionValueWasNull,
                        ApplicationResourceManager.ApplicationResourceDeployment.PublicApi,
                        "AttachmentDTO"));
            }

            // True only when every requested check passed; unrequested checks count as passed, so
            // all-false flags return true. The callers in ValidateDataModelAsync ignore this value
            // and rely on the errors added to validationResults.
            return
                (shouldCheckAttachmentID == false || entityExistenceCheckResults.DoesAttachmentIDExist) &&
                (shouldCheckIssueNumber == false || entityExistenceCheckResults.DoesIssueNumberExist) &&
                (shouldCheckCreatedByUser == false || entityExistenceCheckResults.DoesUserIDExist) &&
                (shouldCheckCreatedByUserIsActive == false || entityExistenceCheckResults.IsUserIDActive);
        }

        /// <summary>
        /// Validates the existence (or nonexistience) of the attachment file on the local file system.
        /// </summary>
        /// <param name="attachmentDTO">The attachment.</param>
        /// <param name="validationResults">The results to append validation errors to.</param>
        private void ValidateAttachmentFileExistence(ReadAttachmentDTO attachmentDTO, DTOValidationResults validationResults)
        {
            // File.Exists returns false for a missing file, for a path it cannot check and for an
            // empty path, and each of these cases adds one error with no formatting text.
            if (File.Exists(this.GenerateAttachmentFilePath(attachmentDTO)) == false)
            {
                validationResults.ValidationResults.Add(
                    new DTOValidationResult(
                        category: DTOValidationResult.Categories.InvalidEntity,
                        severity: DTOValidationResult.Severities.Error,
                        resourceString: ApplicationResourceManager.ResourceString.AttachmentFileCouldNotBeLocatedOnLocalFileSystem,
                        formattingText: null));
            }
        }
        #endregion

        #region Methods - Public
        /// <summary>
        /// Finds an attachment.
        /// </summary>
        /// <param name="attachmentID">The unique identifier of the attachment.</param>
        /// <param name="canIncludeAttachmentContent">A value indicating if the file contents can be included or not.  Some situations do not need this, such as when just the attachment's filename needs to be obtained.</param>
        /// <returns>The attachment, if found; otherwise null.</returns>
        public async Task<ReadAttachmentDTO> FindAsync(int attachmentID, bool canIncludeAttachmentContent = true)
        {
            // Matches the row by AttachmentID; SingleOrDefault yields null when nothing matches.
            var attachmentEntityModel = await this.DataModelBuilderDependencyContainer.Repository.SingleOrDefaultAsync(
                query: x => x.AttachmentID == attachmentID);

            ReadAttachmentDTO attachmentDTO = null;
            if (attachmentEntityModel != null)
            {
                // The mapped DTO must carry StorageFileName from the entity, since the rebuild
                // below builds the file path from it.
                attachmentDTO = DataModelMappingConfiguration.CurrentMapper.Map<ReadAttachmentDTO>(attachmentEntityModel);

                // The named argument canIncludeAttachmentContent binds this call to the typed
                // RebuildAsync overload. That overload throws a validation exception when the
                // stored file is missing, so a row found without its file raises an exception
                // instead of returning null.
                attachmentDTO =
                    await this.RebuildAsync(
                        dataModel: attachmentDTO,
                        canIncludeAttachmentContent: canIncludeAttachmentContent);
            }

            // Null only when no row matched the ID.
            return attachmentDTO;
        }
        #endregion

        #region Methods - Validation

        /// <summary>
        /// Validates an attachment data model.
        /// </summary>
        /// <param name="attachmentDTO">The attachment data model.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns>The validation results.</returns>
        public override async Task<DTOValidationResults> ValidateDataModelAsync(object attachmentDTO, Globals.ValidationContext validationContext)
        {
            // Each context block below adds errors to this single collection; any other context
            // returns it with no errors.
            var validationResults = new DTOValidationResults();

            if (validationContext == Globals.ValidationContext.Create)
            {
                // The as cast gives null for any other type, so the argument's runtime type must
                // match the context.
                var createAttachmentDTO = attachmentDTO as CreateAttachmentDTO;

                // The returned flag gates the database lookup, so an issue number of 0 or less is
                // reported as required and is not looked up.
                bool shouldValidateIssueNumber =
                    this.ValidateProperty<CreateAttachmentDTO>
                    (dataModel: createAttachmentDTO,
                    propertyValidator: dto => dto.IssueNumber > 0,
                    validationResults: validationResults,
                    resourceStringID: ApplicationResourceManager.ResourceString.CreateAttachmentDTOIssueNumberIsRequired,
                    propertyName: _readAttachmentDTOIssueNumberPropertyName);

                // CreatedBy is always checked for existence and active state on create.
                // AttachmentID is skipped, since none exists until the insert procedure returns
                // it.
                await this.ValidateAttachmentEntityIDsExist(
                    createAttachmentDTO,
                    validationResults,
                    shouldCheckAttachmentID: false,
                    shouldCheckIssueNumber: shouldValidateIssueNumber,
                    shouldCheckCreatedByUser: true,
                    shouldCheckCreatedByUserIsActive: true);

                this.ValidateProperty<CreateAttachmentDTO>
                    (dataModel: createAttachmentDTO,
                    propertyValidator: dto => string.IsNullOrWhiteSpace(dto.FileName) == false,
                    validationResults: validationResults,
                    resourceStringID: ApplicationResourceManager.ResourceString.CreateAttachmentDTOFileNameIsRequired,
                    propertyName: _readAttachmentDTOFileNamePropertyName);

                // This predicate is also false for a blank name, so such a name fails both this
                // rule and the required-name rule above.
                this.ValidateProperty<CreateAttachmentDTO>
                    (dataModel: createAttachmentDTO,
                    propertyValidator: dto => string.IsNullOrWhiteSpace(dto.FileName) == false && FileNameIllegalCharactersRegEx.IsMatch(dto.FileName) == false,
                    validationResults: validationResults,
                    resourceStringID: ApplicationResourceManager.ResourceString.CreateAttachmentDTOFileNameInvalidCharacters,
                    propertyName: _readAttachmentDTOFileNamePropertyName);

                this.ValidateProperty<CreateAttachmentDTO>
                    (dataModel: createAttachmentDTO,
                    propertyValidator: dto => dto.CreatedDate.HasValue,
                    validationResults: validationResults,
                    resourceStringID: ApplicationResourceManager.ResourceString.CreateAttachmentDTOFileNameIsRequired,
                    propertyName: _readAttachmentDTOCreatedDatePropertyName);

                this.ValidateProperty<CreateAttachmentDTO>
                    (dataModel: createAttachmentDTO,
                    propertyValidator: dto => string.IsNullOrWhiteSpace(dto.CreatedBy) == false,
                    validationResults: validationResults,
                    resourceStringID: ApplicationResourceManager.ResourceString.CreateAttachmentDTOFileNameIsRequired,
                    propertyName: _readAttachmentDTOCreatedByPropertyName);

                this.ValidateProperty<CreateAttachmentDTO>
                    (dataModel: createAttachmentDTO,
                    propertyValidator: dto => dto.FileContent != null && dto.FileContent.Length > 0,
                    validationResults: validationResults,
                    resourceStringID: ApplicationResourceManager.ResourceString.CreateAttachmentDTOFileContentNullOrEmpty,
                    propertyName: _readAttachmentDTOFileContentPropertyName);

                // The declared size must equal the byte count; for example, 2048 bytes with
                // FileSizeInBytes 2000 fails. Creation later overwrites FileSizeInBytes from the
                // content length.
                this.ValidateProperty<CreateAttachmentDTO>
                    (dataModel: createAttachmentDTO,
                    propertyValidator: dto => dto.FileContent != null && dto.FileContent.Length == dto.FileSizeInBytes,
                    validationResults: validationResults,
                    resourceStringID: ApplicationResourceManager.ResourceString.CreateAttachmentDTOFileContentLengthMustMatchFileSizeInBytes,
                    propertyName: _readAttachmentDTOFileContentPropertyName);
            }

            // Lock needs a positive AttachmentID and IssueNumber plus an existing, active
            // CreatedBy user; a non-positive ID or issue number skips its own lookup.
            if (validationContext == Globals.ValidationContext.Lock)
            {
                var readAttachmentDTO = attachmentDTO as ReadAttachmentDTO;

                var shouldCheckAttachmentID =
                    this.ValidateProperty<ReadAttachmentDTO>
                        (dataModel: readAttachmentDTO,
                        propertyValidator: dto => dto.AttachmentID > 0,
                        validationResults: validationResults,
                        resourceStringID: ApplicationResourceManager.ResourceString.ReadAttachmentDTOAttachmentIDIsRequired,
                        propertyName: _readAttachmentDTOAttachmentIDPropertyName);

                var shouldCheckIssueNumber =
                    this.ValidateProperty<ReadAttachmentDTO>
                        (dataModel: readAttachmentDTO,
                        propertyValidator: dto => dto.IssueNumber > 0,
                        validationResults: validationResults,
                        resourceStringID: ApplicationResourceManager.ResourceString.CreateAttachmentDTOIssueNumberIsRequired,
                        propertyName: _readAttachmentDTOIssueNumberPropertyName);

                await this.ValidateAttachmentEntityIDsExist(
                    readAttachmentDTO,
                    validationResults,
                    shouldCheckAttachmentID: shouldCheckAttachmentID,
                    shouldCheckIssueNumber: shouldCheckIssueNumber,
                    shouldCheckCreatedByUser: true,
                    shouldCheckCreatedByUserIsActive: true);
            }

            // Unlock and Update share one rule, a positive AttachmentID that exists in the
            // database; the lookup runs only after the ID passes the range check.
            if (validationContext == Globals.ValidationContext.Unlock ||
                validationContext == Globals.ValidationContext.Update)
            {
                var readAttachmentDTO = attachmentDTO as ReadAttachmentDTO;

                var isAttachmentIDValid =
                    this.ValidateProperty<ReadAttachmentDTO>
                        (dataModel: readAttachmentDTO,
                        propertyValidator: dto => dto.AttachmentID > 0,
                        validationResults: validationResults,
                        resourceStringID: ApplicationResourceManager.ResourceString.ReadAttachmentDTOAttachmentIDIsRequired,
                        propertyName: _readAttachmentDTOAttachmentIDPropertyName);

                if (isAttachmentIDValid)
                {
                    await this.ValidateAttachmentEntityIDsExist(
                        readAttachmentDTO,
                        validationResults,
                        shouldCheckAttachmentID: true,
                        shouldCheckIssueNumber: false,
                        shouldCheckCreatedByUser: false,
                        shouldCheckCreatedByUserIsActive: false);
                }
            }

            // Checkout status needs only a positive issue number that exists.
            if (validationContext == Globals.ValidationContext.GetCheckoutStatus)
            {
                var readAttachmentDTO = attachmentDTO as ReadAttachmentDTO;

                var shouldCheckIssueNumber =
                    this.ValidateProperty<ReadAttachmentDTO>
                        (dataModel: readAttachmentDTO,
                        propertyValidator: dto => dto.IssueNumber > 0,
                        validationResults: validationResults,
                        resourceStringID: ApplicationResourceManager.ResourceString.CreateAttachmentDTOIssueNumberIsRequired,
                        propertyName: _readAttachmentDTOIssueNumberPropertyName);

                await this.ValidateAttachmentEntityIDsExist(
                    readAttachmentDTO,
                    validationResults,
                    shouldCheckAttachmentID: false,
                    shouldCheckIssueNumber: shouldCheckIssueNumber,
                    shouldCheckCreatedByUser: false,
                    shouldCheckCreatedByUserIsActive: false);
            }

            // Rebuild validation touches no database; it only checks that the stored file is
            // present on disk.
            if (validationContext == Globals.ValidationContext.Rebuild)
            {
                var readAttachmentDTO = attachmentDTO as ReadAttachmentDTO;
                this.ValidateAttachmentFileExistence(readAttachmentDTO, validationResults);
            }

            return validationResults;
        }
        #endregion

        #region Methods - CreateEntityModelFromDataModelAsync

        /// <summary>
        /// Creates the attachment entity model from the data model.
        /// </summary>
        /// <param name="attachmentDTO">The attachment.</param>
        /// <param name="canRebuild">A value indicating of the attachment should be rebuilt.</param>
        /// <param name="rebuildParameters">The parameters needed to rebuild the attachment, if the <paramref name="canRebuild"/> is true.</param>
        public override async Task<Attachment> CreateEntityModelFromDataModelAsync(
            object attachmentDTO,
            bool canRebuild = false,
            object rebuildParameters = null)
        {
            // TransactionScopeAsyncFlowOption.Enabled lets the ambient transaction follow the
            // awaits below; without it, the scope would not flow past an await that resumes on
            // another thread.
            using (var scope = new TransactionScope(
                scopeOption: TransactionScopeOption.Required,
                transactionOptions: _transactionOptions,
                asyncFlowOption: TransactionScopeAsyncFlowOption.Enabled))
            {
                if (attachmentDTO is CreateAttachmentDTO createAttachmentDTO)
                {
                    // Set before the storage name is built, since that name embeds the formatted
                    // CreatedDate; DateTime.Now is local time.
                    if (createAttachmentDTO.CreatedDate == null)
                    {
                        createAttachmentDTO.CreatedDate = DateTime.Now;
                    }

                    // The size sent to the database comes from the real byte count and replaces
                    // whatever the caller declared.
                    if (createAttachmentDTO.FileContent != null)
                    {
                        createAttachmentDTO.FileSizeInBytes = createAttachmentDTO.FileContent.Length;
                    }

                    // Must run before mapping. It rewrites FileName, so the mapped entity and the
                    // procedure parameters both carry the cleaned name.
                    var storageFileName = this.GenerateUniqueStorageFileName(createAttachmentDTO);

                    // The entity's AttachmentID is filled in below from the procedure result.
                    var attachmentEntity = DataModelMappingConfiguration.CurrentMapper.Map<Attachment>(createAttachmentDTO);

                    // The repository's retry loop receives the configured attempt count and delay;
                    // each run of the delegate calls the insert procedure again and returns the
                    // new ID.
                    attachmentEntity.AttachmentID = await this.DataModelBuilderDependencyContainer.Repository.ExecuteTransactionWithRetryLoopAsync<int>(
                        transactionOperationDelegateAsync: async () =>
                        {
                            // IsPrivate is always sent as false and FileHashVersion as 1, next to
                            // the SHA-256 hex from GetFileHash. A null FileContent makes
                            // GetFileHash throw before the procedure runs.
                            var storedProcedureExecutionResults = await this.DataModelBuilderDependencyContainer.Repository.ExecuteStoredProcedureAsync<Attachment>(
                                storedProcedureName: CommonSettings.Default.InsertAttachmentForIssueStoredProcedureName,
                                    storedProcedureParameterValues: new Dictionary<string, object>()
                                    {
                                        { _createAttachmentDTOIssueNumberPropertyName, createAttachmentDTO.IssueNumber },
                                        { _createAttachmentStoredProcedureInputParameterNameForStorageFileName, storageFileName },
                                        { _createAttachmentDTOFileNamePropertyName, createAttachmentDTO.FileName },
                                        { _createAttachmentDTOFileSizeInBytesPropertyName, createAttachmentDTO.FileSizeInBytes },
                                        { _createAttachmentDTOCreatedByPropertyName, createAttachmentDTO.CreatedBy },
                                        { _createAttachmentDTOCreatedDatePropertyName, createAttachmentDTO.CreatedDate },
                                        { _createAttachmentStoredProcedureInputParameterNameForIsPrivate, false },
                                        { $"{nameof(Attachment.FileHash)}", GetFileHash(createAttachmentDTO.FileContent) },
                                        { $"{nameof(Attachment.FileHashVersion)}", 1 }
                                    },
                                unitOfWorkOptions: UnitOfWorkOptions.Create(UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.DoNotEnlist, CommonSettings.Default.TransactionIsolationLevelForCreateAttachment),
                                isXMLResultSet: false);

                                // The new ID comes back through the procedure's AttachmentID
                                // output parameter, read as an int by that property name.
                                return
                                    storedProcedureExecutionResults.StoredProcedure.GetParameterValue<int>(_readAttachmentDTOAttachmentIDPropertyName);
                        },
                        transactionOperationRetryLimit: CommonSettings.Default.CreateAttachmentTranscationRetryAttempts,
                        transactionOperationRetryDelayInMilliseconds: CommonSettings.Default.CreateAttachmentTransactionRetryDelayInMilliseconds);

                    // Bytes are written only after the row insert has succeeded, at the path
                    // derived from the same name.
                    await this.WriteFileContentAsync(createAttachmentDTO);

                    // Reached only when both the insert and the file write have finished. An
                    // exception from either leaves the scope uncompleted, so disposing it rolls
                    // back the ambient transaction.
                    scope.Complete();

                    // The returned entity is the mapped DTO plus the new ID; it is not read back
                    // from the database.
                    return attachmentEntity;
                }
                else
                {
                    // Any argument that is not a CreateAttachmentDTO, null included, is rejected
                    // with the type name as formatting text.
                    throw new ModelValidationException(
                        ApplicationResourceManager.GetFormattedResourceString(
                            ApplicationResourceManager.ResourceString.ModelValidationExceptionValueWasNull,
                            ApplicationResourceManager.ApplicationResourceDeployment.PublicApi,
                            $"{typeof(CreateAttachmentDTO).Name}"));
                }
            }
        }

        /// <summary>
        /// Hashes the whole content. SHA-256 yields 32 bytes, BitConverter renders them as pairs
        /// joined by dashes, and removing the dashes leaves 64 uppercase hex characters.
        /// ComputeHash throws ArgumentNullException for null input.
        /// </summary>
        private static string GetFileHash(byte[] attachmentBytes)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return BitConverter.ToString(sha256.ComputeHash(attachmentBytes)).Replace("-", string.Empty);
            }
        }
        #endregion

        #region Methods - RebuildAsync
        /// <summary>
        /// Rebuilds the attachment data model.
        /// </summary>
        /// <param name="dataModel">The attachment data model.</param>
        /// <param name="rebuildParameters">The rebuild parameters.</param>
        /// <returns>The rebuilt attachment data model.</returns>
        public override async Task<object> RebuildAsync(dynamic dataModel, dynamic rebuildParameters = null)
        {
            // Because dataModel is dynamic, this call binds at runtime to the overridden
            // ValidateDataModelAsync with the Rebuild context, which only checks file existence.
            DTOValidationResults validationResults =
                await this.ValidateDataModelAsync(dataModel, Globals.ValidationContext.Rebuild);

            if (validationResults.IsValid == false)
            {
                // A missing file stops the rebuild with an exception built from the collected
                // errors.
                throw validationResults.GenerateDTOValidationException();
            }

            // Content is loaded only when rebuildParameters exists and its
            // CanIncludeAttachmentContent member is true. A null parameter object means no
            // content, unlike the typed overload, which defaults to including it. A non-null
            // object without that member fails at runtime binding.
            var canIncludeAttachmentContent = rebuildParameters != null && rebuildParameters.CanIncludeAttachmentContent == true;

            if (canIncludeAttachmentContent)
            {
                // Binds at runtime, so dataModel must be a ReadAttachmentDTO or null for this call
                // to resolve.
                await this.ReadFileContentAndFileSizeAsync(dataModel);
            }

            return dataModel;
        }

        /// <summary>
        /// Rebuilds the attachment data model.
        /// </summary>
        /// <param name="dataModel">The attachment data model.</param>
        /// <param name="canIncludeAttachmentContent">A value indicating if the attachment content can be included or not.  This is useful when only the determining properties of an attachment need to be obtained.</param>
        public async Task<ReadAttachmentDTO> RebuildAsync(
            ReadAttachmentDTO dataModel,
            bool canIncludeAttachmentContent = true)
        {
            // Same check as the dynamic overload: the stored file must exist before anything is
            // read.
            var validationResults =
                await this.ValidateDataModelAsync(dataModel, Globals.ValidationContext.Rebuild);

            if (validationResults.IsValid == false)
            {
                throw validationResults.GenerateDTOValidationException();
            }

            // Defaults to true. FindAsync forwards its own flag here, so passing false skips the
            // file read and leaves FileContent and FileSizeInBytes as mapped.
            if (canIncludeAttachmentContent)
            {
                await this.ReadFileContentAndFileSizeAsync(dataModel);
            }

            return dataModel;
        }
        #endregion
    }
}
