/*
 * Implements the user operations behind the API: fetch one user, list all users, create, update,
 * change a password and inactivate. Each operation builds a QueryDataModelParameters bundle and
 * hands it to QueryDataModelWithTracingAsync. The bundle holds a validation delegate, a work
 * delegate and a predicate that marks a bad result. Reads go through the user data model builder
 * and are then enriched with each user's latest password change time, taken in one SQL query over
 * a table-valued parameter of user IDs. Writes call a configured stored procedure inside a retried
 * transaction. Photo files, saved passwords and profile change notices are handled only after that
 * transaction has returned its result.
 */
using ObveRel.Common;
using Obverel.API.Data.Models;
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.API.Data.Models.Repository;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Authentication.Passwords.Models;
using Obverel.Domain.Common.AsynchronousFileIo;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Domain.DataAccess.Models;
using Obverel.Resources.Globalization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using CultureInfoDefinitions = System.Globalization.CultureInfo;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// User-specific layer over the generic business operations base for User entities read as
    /// ReadUserDTO. It relies on Container for the repository, the executing user's context and the
    /// user interactor, and on the injected password services for complexity rules and password
    /// storage.
    /// </summary>
    public class UserOperations:
        BusinessLayerOperations<User, ReadUserDTO>,
        IUserBusinessLayerOperationsAsync
    {
        /// <summary>
        /// Keeps the password services and re-types the container's builder as
        /// IUserDataModelBuilder. The as-cast gives null when the builder does not implement that
        /// interface, and every fetch, list and validation call below goes through the resulting
        /// field, so the container must supply a user builder.
        /// </summary>
        public UserOperations(IBusinessOperationsDependencyContainer<User, ReadUserDTO> container, IPasswordComplexityValidator passwordComplexityValidator, IPasswordManager passwordManager) : base(container)
        {
            _passwordComplexityValidator = passwordComplexityValidator;
            _passwordManager = passwordManager;
            _userDataModelBuilder = container.DataModelBuilder as IUserDataModelBuilder;
        }

        /// <summary>
        /// Used both inside the SQL text and as the SqlParameter name, so the query and the
        /// parameter bound to it always carry the same name.
        /// </summary>
        private const String _sqlParameterNameForUserIdTable = "@UserIdTable";

        /// <summary>
        /// Returns one row per user ID that exists in Users and appears in the table parameter.
        /// Each row holds the newest UserPasswords.CreatedDate, read as UTC and shifted to the
        /// server's current offset (DATEPART TZ gives minutes). For example, a stored time of 12:00
        /// with a server offset of +120 becomes 14:00. The left join yields a NULL date for users
        /// with no password rows, and IDs with no matching user produce no row.
        /// </summary>
        private static readonly String _sqlQueryTemplateToRetrieveLastPasswordChangeDateForUserIdSet =
            $@"SELECT
	        U.[UserId] AS [UserId]
	        ,CONVERT(DATETIME, SWITCHOFFSET(TODATETIMEOFFSET(MAX(UP.[CreatedDate]),'+00:00'), DATEPART(TZ, SYSDATETIMEOFFSET()))) AS [LastPasswordChangeDate]
        FROM
	        [dbo].[Users] AS U
	        INNER JOIN {_sqlParameterNameForUserIdTable} AS UIT ON U.[UserID] = UIT.[TextValue]
	        LEFT OUTER JOIN [dbo].[UserPasswords] AS UP ON U.[UserNbr] = UP.[UserNbr]
        GROUP BY
	        U.[UserID]";

        /// <summary>
        /// The new modifier hides an inherited member of the same name, so trace events written
        /// from this class go to a source named after UserOperations.
        /// </summary>
        private new static readonly TraceSource _traceSource =
            new TraceSource(typeof(UserOperations).FullName);

        /// <summary>
        /// Filter description sent back with the full user list; it keeps only entries whose UserID
        /// is non-empty.
        /// </summary>
        private static readonly String _filterCommandGetAllUsersAsync =
            Utilities.GenerateFilterCommand<ReadUserDTO>(queryResult => String.IsNullOrEmpty(queryResult.UserID) == false);

        /// <summary>
        /// Matching sort description: UserID ascending, the same order GetAllUsersAsync asks the
        /// builder for.
        /// </summary>
        private static readonly String _sortCommandGetAllUsersAsync =
            Utilities.GenerateSortCommand(nameof(ReadUserDTO.UserID), Globals.SortDirection.Ascending);

        /// <summary>
        /// These types are the keys of the warning dictionary below, so the lookup there matches
        /// only these exact types.
        /// </summary>
        private static readonly Type _typeForCreateUserDTOClass = typeof(CreateUserDTO);
        private static readonly Type _typeForUpdateUserDTOClass = typeof(UpdateUserDTO);

        /// <summary>
        /// Both the create and the update DTO map to the same generator, which warns about a
        /// supplied LastPasswordChange value. Lookup is by exact type, so a class derived from
        /// either DTO finds no entry and falls through to the base class's warnings.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, Func<Object, IEnumerable<String>>>
            _dataModelTypeWarningTextSetGeneratorDictionary = new ReadOnlyDictionary<Type, Func<Object, IEnumerable<String>>>(
                new Dictionary<Type, Func<Object, IEnumerable<String>>>
                {
                    {
                        _typeForCreateUserDTOClass,
                        dataModel => GenerateDataModelWarningTextSetForUserDTOPropertiesBaseInstanceWarningValidation(
                            dataModel as UserDTOPropertiesBase)
                    },
                    {
                        _typeForUpdateUserDTOClass,
                        dataModel => GenerateDataModelWarningTextSetForUserDTOPropertiesBaseInstanceWarningValidation(
                            dataModel as UserDTOPropertiesBase)
                    }
                });

        #region Instance fields

        [UsedImplicitly]
        private Boolean _isDisposed;

        /// <summary>
        /// The validator adds password rules to create and password-change validation; the manager
        /// stores the password after a create and on a password change.
        /// </summary>
        private readonly IPasswordComplexityValidator _passwordComplexityValidator;
        private readonly IPasswordManager _passwordManager;

        /// <summary>
        /// Every read and validation in this class uses this builder; it is set only in the
        /// constructor.
        /// </summary>
        [NotNull]
        private readonly IUserDataModelBuilder _userDataModelBuilder;

        #endregion

        /// <summary>
        /// Failure predicate for the write operations: a null, empty or whitespace user ID returned
        /// from the work delegate counts as a failed request.
        /// </summary>
        private static Boolean QueryResultFailureFunc(String s)
        {
            return String.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// Turns a password rule failure into its localized message key. Only the required,
        /// lowercase, uppercase and digit cases have their own text; any other result, including
        /// values added later, maps to the generic incorrect-format message.
        /// </summary>
        private static ApplicationResourceManager.ResourceString ToResourceString(
            PasswordValidationResult passwordValidationResult)
        {
            switch (passwordValidationResult)
            {
                case PasswordValidationResult.Required:
                    return ApplicationResourceManager.ResourceString.ValidationResultPasswordRequired;
                case PasswordValidationResult.NoLowerAlpha:
                    return ApplicationResourceManager.ResourceString.ValidationResultPasswordNoLower;
                case PasswordValidationResult.NoUpperAlpha:
                    return ApplicationResourceManager.ResourceString.ValidationResultPasswordNoUpper;
                case PasswordValidationResult.NoNumber:
                    return ApplicationResourceManager.ResourceString.ValidationResultPasswordNoNumber;
                default:
                    return ApplicationResourceManager.ResourceString.ValidationResultPasswordIncorrectFormat;
            }
        }

        /// <summary>
        /// Detects the image format from the photo bytes with ImageSharp and returns "." followed
        /// by that format's first listed extension. A null DTO or null bytes leave the result null.
        /// The bytes go through a temporary MemoryStream that is disposed before returning.
        /// </summary>
        [NotNull]
        private static String GetUserPhotoImageFileExtension([NotNull] UserDTOPropertiesBase userDTO)
        {
            String userPhotoImageFileExtension = null;
            if (userDTO?.UserPhotoBytes != null)
                using (MemoryStream userPhotoImageStream = new MemoryStream(userDTO.UserPhotoBytes))
                    userPhotoImageFileExtension = "." + SixLabors.ImageSharp.Image.DetectFormat(userPhotoImageStream)?.FileExtensions.First();

            return userPhotoImageFileExtension;
        }

        /// <summary>
        /// Builds the structured parameter for the password date query. IDs are de-duplicated
        /// case-insensitively before numbering, so { "u1", "U1", "u2" } becomes rows (0, "u1") and
        /// (1, "u2"), keeping the first spelling seen. A null set yields an empty table and
        /// therefore no result rows.
        /// </summary>
        [NotNull]
        private static SqlParameter GenerateSqlParameterRepresentingDataTableContainingIndexedDistinctUserIds(
            [NotNull] [ItemNotNull] IEnumerable<String> userIdSet)
        {
            DataTable parameterDataTable = Globals.GenerateOrderedTextValueDataTable();

            userIdSet
                .EmptyEnumerableIfNull()
                .Distinct(StringComparer.InvariantCultureIgnoreCase)
                .ToList()
                .ForEachWithIndex((userId, index) => parameterDataTable.Rows.Add(index, userId));

            // TypeName must name the server's table type; the SQL joins on that type's TextValue
            // column, and the parameter name comes from the shared constant.
            return new SqlParameter(_sqlParameterNameForUserIdTable, SqlDbType.Structured)
                {
                    TypeName = "[dbo].[OrderedTextValueTable]",
                    Value = parameterDataTable
                };
        }

        /// <summary>
        /// Combines the configured photo folder with a file name built from the user ID and
        /// extension. Create, update and delete all call this, so they agree on where a user's
        /// photo lives.
        /// </summary>
        [NotNull]
        private static String GenerateUserPhotoFilePath([NotNull] String userID,
            [NotNull] String userPhotoImageFileExtension)
        {
            String userPhotoFilePath = $"UserPhoto_{userID}.{userPhotoImageFileExtension}";
            return Path.Combine(CommonSettings.Default.UserPhotoImagesRootFilePath, userPhotoFilePath);
        }

        /// <summary>
        /// Writes the photo bytes to the generated path. It does nothing when the DTO is null or
        /// its bytes are null or empty, so callers may call it without checking first.
        /// </summary>
        private static async Task StoreUserPhotoAsync(
            [CanBeNull] UserDTOPropertiesBase userDTO,
            [NotNull] String userID,
            [NotNull] String userPhotoImageFileExtension)
        {
            if (userDTO != null && !userDTO.UserPhotoBytes.IsNullOrEmpty())
            {
                String userPhotoFilePath = GenerateUserPhotoFilePath(userID, userPhotoImageFileExtension);
                if (!String.IsNullOrEmpty(userPhotoFilePath))
                    await AsynchronousFileIO.WriteBytesToFileAsync(userPhotoFilePath, userDTO.UserPhotoBytes);
            }
        }

        /// <summary>
        /// Removes a stored photo file. It is a no-op for a null or empty user ID or when no file
        /// exists at the path; a null extension is replaced by an empty string before the path is
        /// built.
        /// </summary>
        private static void DeleteUserPhoto(
            [CanBeNull] String userID,
            [CanBeNull] String userPhotoImageFileExtension)
        {
            if (!String.IsNullOrEmpty(userID))
            {
                String userPhotoFilePath = GenerateUserPhotoFilePath(userID, userPhotoImageFileExtension ?? String.Empty);
                if (File.Exists(userPhotoFilePath))
                    File.Delete(userPhotoFilePath);
            }
        }

        /// <summary>
        /// Loads photo bytes for a fetched user. Here the file name is the user's stored UserPhoto
        /// value joined to the attachments folder. The result is null when that value is empty or
        /// no file exists there.
        /// </summary>
        [NotNull]
        private static async Task<Byte[]> RetrieveUserPhotoAsync([CanBeNull] String userPhoto)
        {
            Byte[] userPhotoBytes = null;

            if (!String.IsNullOrEmpty(userPhoto))
            {
                String userPhotoFilePath = Path.Combine(CommonSettings.Default.AttachmentsRootFilePath, userPhoto);
                if (File.Exists(userPhotoFilePath))
                    userPhotoBytes = await AsynchronousFileIO.ReadBytesFromFileAsync(userPhotoFilePath);
            }

            return userPhotoBytes;
        }

        /// <summary>
        /// Maps a create DTO onto the insert procedure's parameters, keyed by the builder's
        /// property-name constants. The executing user's ID from the execution context is added
        /// first. The photo entry receives the detected file extension rather than the image bytes,
        /// so the database records only which extension the stored file has.
        /// </summary>
        [NotNull]
        private IDictionary<String, Object> GenerateStoredProcedureParametersForCreateUser(
            [NotNull] CreateUserDTO createUserDTO,
            [NotNull] String userPhotoImageFileExtension)
        {
            return new Dictionary<String, Object>
            {
                {StoredProcedureInputParameterNameForExecutingUserID, Container.UserExecutionContext.UserID},
                {UserDataModelBuilder.CreateUserDTOUserIDPropertyName, createUserDTO.UserID},
                {UserDataModelBuilder.CreateUserDTOUserTypeIDPropertyName, createUserDTO.UserTypeID},
                {UserDataModelBuilder.CreateUserDTOFirstNamePropertyName, createUserDTO.FirstName},
                {UserDataModelBuilder.CreateUserDTOLastNamePropertyName, createUserDTO.LastName},
                {UserDataModelBuilder.CreateUserDTODisplayNamePropertyName, createUserDTO.DisplayName},
                {UserDataModelBuilder.CreateUserDTOAddress1PropertyName, createUserDTO.Address1},
                {UserDataModelBuilder.CreateUserDTOAddress2PropertyName, createUserDTO.Address2},
                {UserDataModelBuilder.CreateUserDTOCityPropertyName, createUserDTO.City},
                {UserDataModelBuilder.CreateUserDTOStatePropertyName, createUserDTO.State},
                {UserDataModelBuilder.CreateUserDTOZIPCodePropertyName, createUserDTO.ZipCode},
                {UserDataModelBuilder.CreateUserDTOCountryPropertyName, createUserDTO.Country},
                {UserDataModelBuilder.CreateUserDTOEmailAddressPropertyName, createUserDTO.EmailAddress},
                {UserDataModelBuilder.CreateUserDTOPagerPropertyName, createUserDTO.Pager},
                {UserDataModelBuilder.CreateUserDTOPhonePropertyName, createUserDTO.Phone},
                {UserDataModelBuilder.CreateUserDTOOrganizationIDPropertyName, createUserDTO.OrganizationID},
                {UserDataModelBuilder.CreateUserDTODepartmentIDPropertyName, createUserDTO.DepartmentID},
                {UserDataModelBuilder.CreateUserDTOLocationIDPropertyName, createUserDTO.LocationID},
                {UserDataModelBuilder.CreateUserDTOIsActivePropertyName, createUserDTO.IsActive},
                {UserDataModelBuilder.CreateUserDTOShouldShowDebugPropertyName, createUserDTO.ShouldShowDebug},
                {UserDataModelBuilder.CreateUserDTOIsSysAdminPropertyName, createUserDTO.IsSysAdmin},
                {UserDataModelBuilder.CreateUserDTOCreatedByPropertyName, createUserDTO.CreatedBy},
                {UserDataModelBuilder.CreateUserDTOCreatedDatePropertyName, createUserDTO.CreatedDate},
                {UserDataModelBuilder.CreateUserDTOModifiedByPropertyName, createUserDTO.ModifiedBy},
                {UserDataModelBuilder.CreateUserDTOModifiedDatePropertyName, createUserDTO.ModifiedDate},
                {UserDataModelBuilder.CreateUserDTOLastLoginDatePropertyName, createUserDTO.LastLoginDate},
                {UserDataModelBuilder.CreateUserDTOCannotLoginPropertyName, createUserDTO.CannotLogin},
                {UserDataModelBuilder.CreateUserDTOHasNoAuthenticationPropertyName, createUserDTO.HasNoAuthentication},
                {UserDataModelBuilder.CreateUserDTOLoginAttemptsPropertyName, createUserDTO.LoginAttempts},
                {UserDataModelBuilder.CreateUserDTOUserDefined1IDPropertyName, createUserDTO.UserDefined1ID},
                {UserDataModelBuilder.CreateUserDTOUserDefined1PropertyName, createUserDTO.UserDefined1},
                {UserDataModelBuilder.CreateUserDTOUserDefined2IDPropertyName, createUserDTO.UserDefined2ID},
                {UserDataModelBuilder.CreateUserDTOUserDefined2PropertyName, createUserDTO.UserDefined2},
                {UserDataModelBuilder.CreateUserDTOUserDefined3IDPropertyName, createUserDTO.UserDefined3ID},
                {UserDataModelBuilder.CreateUserDTOUserDefined3PropertyName, createUserDTO.UserDefined3},
                {UserDataModelBuilder.CreateUserDTOUserDefinedDatePropertyName, createUserDTO.UserDefinedDate},
                {UserDataModelBuilder.CreateUserDTOTimeZoneIDPropertyName, createUserDTO.TimeZoneID},
                {UserDataModelBuilder.CreateUserDTODoesTimeZoneUseDaylightSavingsPropertyName, createUserDTO.DoesTimeZoneUseDaylightSavings},
                {UserDataModelBuilder.CreateUserDTOHomePageIDPropertyName, createUserDTO.HomePageID},
                {UserDataModelBuilder.CreateUserDTODashboardReloadPropertyName, createUserDTO.DashboardReload},
                {UserDataModelBuilder.CreateUserDTOShouldDashboardShowTimerPropertyName, createUserDTO.ShouldDashboardShowTimer},
                {UserDataModelBuilder.CreateUserDTODashboardDefaultClassPropertyName, createUserDTO.DashboardDefaultClass},
                {UserDataModelBuilder.CreateUserDTOUserPhotoPropertyName, userPhotoImageFileExtension},
                {UserDataModelBuilder.CreateUserDTODashboardDefaultMonthsPropertyName, createUserDTO.DashboardDefaultMonths},
                {UserDataModelBuilder.CreateUserDTORedirectToPropertyName, createUserDTO.RedirectTo},
                {UserDataModelBuilder.CreateUserDTOListFormatPropertyName, createUserDTO.ListFormat},
                {UserDataModelBuilder.CreateUserDTODefaultIssueHubTabIdPropertyName, createUserDTO.DefaultIssueHubTabId}
            };
        }

        /// <summary>
        /// Same mapping as for create, using the update key names, plus UserNumber. As with create,
        /// the photo entry is the detected extension and the executing user's ID comes from the
        /// execution context.
        /// </summary>
        [NotNull]
        private IDictionary<String, Object> GenerateStoredProcedureParametersForUpdateUser(
            [NotNull] UpdateUserDTO updateUserDTO,
            [NotNull] String userPhotoImageFileExtension)
        {
            return new Dictionary<String, Object>
            {
                {StoredProcedureInputParameterNameForExecutingUserID, Container.UserExecutionContext.UserID},
                {UserDataModelBuilder.UpdateUserDTOUserIDPropertyName, updateUserDTO.UserID},
                {UserDataModelBuilder.UpdateUserDTOUserTypeIDPropertyName, updateUserDTO.UserTypeID},
                {UserDataModelBuilder.UpdateUserDTOUserNumberPropertyName, updateUserDTO.UserNumber},
                {UserDataModelBuilder.UpdateUserDTOFirstNamePropertyName, updateUserDTO.FirstName},
                {UserDataModelBuilder.UpdateUserDTOLastNamePropertyName, updateUserDTO.LastName},
                {UserDataModelBuilder.UpdateUserDTODisplayNamePropertyName, updateUserDTO.DisplayName},
                {UserDataModelBuilder.UpdateUserDTOAddress1PropertyName, updateUserDTO.Address1},
                {UserDataModelBuilder.UpdateUserDTOAddress2PropertyName, updateUserDTO.Address2},
                {UserDataModelBuilder.UpdateUserDTOCityPropertyName, updateUserDTO.City},
                {UserDataModelBuilder.UpdateUserDTOStatePropertyName, updateUserDTO.State},
                {UserDataModelBuilder.UpdateUserDTOZIPCodePropertyName, updateUserDTO.ZipCode},
                {UserDataModelBuilder.UpdateUserDTOCountryPropertyName, updateUserDTO.Country},
                {UserDataModelBuilder.UpdateUserDTOEmailAddressPropertyName, updateUserDTO.EmailAddress},
                {UserDataModelBuilder.UpdateUserDTOPagerPropertyName, updateUserDTO.Pager},
                {UserDataModelBuilder.UpdateUserDTOPhonePropertyName, updateUserDTO.Phone},
                {UserDataModelBuilder.UpdateUserDTOOrganizationIDPropertyName, updateUserDTO.OrganizationID},
                {UserDataModelBuilder.UpdateUserDTODepartmentIDPropertyName, updateUserDTO.DepartmentID},
                {UserDataModelBuilder.UpdateUserDTOLocationIDPropertyName, updateUserDTO.LocationID},
                {UserDataModelBuilder.UpdateUserDTOIsActivePropertyName, updateUserDTO.IsActive},
                {UserDataModelBuilder.UpdateUserDTOShouldShowDebugPropertyName, updateUserDTO.ShouldShowDebug},
                {UserDataModelBuilder.UpdateUserDTOIsSysAdminPropertyName, updateUserDTO.IsSysAdmin},
                {UserDataModelBuilder.UpdateUserDTOCreatedByPropertyName, updateUserDTO.CreatedBy},
                {UserDataModelBuilder.UpdateUserDTOCreatedDatePropertyName, updateUserDTO.CreatedDate},
                {UserDataModelBuilder.UpdateUserDTOModifiedByPropertyName, updateUserDTO.ModifiedBy},
                {UserDataModelBuilder.UpdateUserDTOModifiedDatePropertyName, updateUserDTO.ModifiedDate},
                {UserDataModelBuilder.UpdateUserDTOLastLoginDatePropertyName, updateUserDTO.LastLoginDate},
                {UserDataModelBuilder.UpdateUserDTOCannotLoginPropertyName, updateUserDTO.CannotLogin},
                {UserDataModelBuilder.UpdateUserDTOHasNoAuthenticationPropertyName, updateUserDTO.HasNoAuthentication},
                {UserDataModelBuilder.UpdateUserDTOLoginAttemptsPropertyName, updateUserDTO.LoginAttempts},
                {UserDataModelBuilder.UpdateUserDTOUserDefined1IDPropertyName, updateUserDTO.UserDefined1ID},
                {UserDataModelBuilder.UpdateUserDTOUserDefined1PropertyName, updateUserDTO.UserDefined1},
                {UserDataModelBuilder.UpdateUserDTOUserDefined2IDPropertyName, updateUserDTO.UserDefined2ID},
                {UserDataModelBuilder.UpdateUserDTOUserDefined2PropertyName, updateUserDTO.UserDefined2},
                {UserDataModelBuilder.UpdateUserDTOUserDefined3IDPropertyName, updateUserDTO.UserDefined3ID},
                {UserDataModelBuilder.UpdateUserDTOUserDefined3PropertyName, updateUserDTO.UserDefined3},
                {UserDataModelBuilder.UpdateUserDTOUserDefinedDatePropertyName, updateUserDTO.UserDefinedDate},
                {UserDataModelBuilder.UpdateUserDTOTimeZoneIDPropertyName, updateUserDTO.TimeZoneID},
                {UserDataModelBuilder.UpdateUserDTODoesTimeZoneUseDaylightSavingsPropertyName, updateUserDTO.DoesTimeZoneUseDaylightSavings},
                {UserDataModelBuilder.UpdateUserDTOHomePageIDPropertyName, updateUserDTO.HomePageID},
                {UserDataModelBuilder.UpdateUserDTODashboardReloadPropertyName, updateUserDTO.DashboardReload},
                {UserDataModelBuilder.UpdateUserDTOShouldDashboardShowTimerPropertyName, updateUserDTO.ShouldDashboardShowTimer},
                {UserDataModelBuilder.UpdateUserDTODashboardDefaultClassPropertyName, updateUserDTO.DashboardDefaultClass},
                {UserDataModelBuilder.UpdateUserDTOUserPhotoPropertyName, userPhotoImageFileExtension},
                {UserDataModelBuilder.UpdateUserDTODashboardDefaultMonthsPropertyName, updateUserDTO.DashboardDefaultMonths},
                {UserDataModelBuilder.UpdateUserDTORedirectToPropertyName, updateUserDTO.RedirectTo},
                {UserDataModelBuilder.UpdateUserDTOListFormatPropertyName, updateUserDTO.ListFormat},
                {UserDataModelBuilder.UpdateUserDTODefaultIssueHubTabIdPropertyName, updateUserDTO.DefaultIssueHubTabId}
            };
        }

        /// <summary>
        /// The inactivate procedure needs only two values: the executing user's ID and the ID of
        /// the user to inactivate.
        /// </summary>
        [NotNull]
        private IDictionary<String, Object> GenerateStoredProcedureParametersForInactivateUser(
            [NotNull] InactivateUserDTO inactivateUserDTO)
        {
            return new Dictionary<String, Object>
            {
                {StoredProcedureInputParameterNameForExecutingUserID, Container.UserExecutionContext.UserID},
                {UserDataModelBuilder.InactivateUserDTOUserIDPropertyName, inactivateUserDTO.UserID}
            };
        }

        /// <summary>
        /// Runs the password date query for a set of user IDs and returns an ID-to-date map. IDs
        /// without a matching user are absent from the map, and users without any password row map
        /// to null.
        /// </summary>
        [NotNull]
        private async Task<IReadOnlyDictionary<String, DateTime?>> GenerateLastPasswordChangeDateDictionaryForUserIdSetAsync([NotNull] [ItemNotNull] IEnumerable<String> userIdSet)
        {
            // Rejects a null set up front, even though the parameter builder would treat null as
            // empty.
            Throw.IfIsNull(userIdSet, "This userIdSet parameter was null.");

            IEnumerable<LastPasswordChangeDateRow> lastPasswordChangeQueryResults =
                await Container.Repository.ExecuteSQLQueryAsync<LastPasswordChangeDateRow>(
                    _sqlQueryTemplateToRetrieveLastPasswordChangeDateForUserIdSet,
                    GenerateSqlParameterRepresentingDataTableContainingIndexedDistinctUserIds(userIdSet));

            // A null query result becomes an empty map instead of null, so callers can look up
            // keys without a null check. Keys compare case-insensitively, so a DTO whose UserID
            // differs only in case from the returned key still finds its date.
            return
                lastPasswordChangeQueryResults != null
                    ? new ReadOnlyDictionary<String, DateTime?>(lastPasswordChangeQueryResults.ToDictionary(
                        kvp => kvp.UserId,
                        kvp => kvp.LastPasswordChangeDate,
                        StringComparer.InvariantCultureIgnoreCase))
                    : new ReadOnlyDictionary<String, DateTime?>(
                        new Dictionary<String, DateTime?>());
        }

        /// <summary>
        /// Fills LastPasswordChange on each DTO using one database round trip for the whole set. A
        /// null set is treated as empty.
        /// </summary>
        private async Task SetLastPasswordChangeDatePropertyForReadUserDtoSetElementsAsync(
            [CanBeNull] [ItemCanBeNull] IEnumerable<ReadUserDTO> readUserDtoSet)
        {
            List<ReadUserDTO> readUserDtoList =
                readUserDtoSet
                    .EmptyEnumerableIfNull()
                    .ToList();

            // An empty list skips the query entirely, so listing zero users costs no extra SQL
            // call.
            if (readUserDtoList.Count > 0)
            {
                IReadOnlyDictionary<String, DateTime?> userIdMappedToLastPasswordChangeDictionary =
                    await GenerateLastPasswordChangeDateDictionaryForUserIdSetAsync(
                        readUserDtoList
                            .Select(userDto => userDto.UserID));

                readUserDtoList
                    .ForEach(readUserDto =>
                        {
                            // Only DTOs with a returned row are changed. A row with a null date
                            // sets the property to null, while a DTO whose ID returned no row
                            // keeps whatever value it already had.
                            if (userIdMappedToLastPasswordChangeDictionary
                                .TryGetValue(readUserDto.UserID,
                                    out DateTime? lastPasswordChange))
                                readUserDto.LastPasswordChange = lastPasswordChange;
                        });
            }
        }

        /// <summary>
        /// LastPasswordChange is ignored on create and update input, so a request that supplies it
        /// gets a deprecation warning naming the property. A null DTO or an unset value yields no
        /// warnings.
        /// </summary>
        [NotNull]
        private static IEnumerable<String> GenerateDataModelWarningTextSetForUserDTOPropertiesBaseInstanceWarningValidation([CanBeNull] UserDTOPropertiesBase userDTOPropertiesBase)
        {
            return
                userDTOPropertiesBase == null || !userDTOPropertiesBase.LastPasswordChange.HasValue
                    ? Enumerable.Empty<String>()
                    : new[]
                        {
                            GenerateDeprecatedPropertyWarningTextForIgnoredPropertyValue(nameof(ReadUserDTO.LastPasswordChange))
                        };
        }

        /// <summary>
        /// Picks the warning generator by the compile-time type argument, not by the object's
        /// runtime type. A CreateUserDTO passed through a variable typed as a base class therefore
        /// uses the base implementation and gets no LastPasswordChange warning.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public override IEnumerable<String> GenerateDataModelWarningTextSet<TDataModelForWarnings>(
            TDataModelForWarnings dataModel)
        {
            return
                _dataModelTypeWarningTextSetGeneratorDictionary.TryGetValue(typeof(TDataModelForWarnings),
                    out Func<Object, IEnumerable<String>> warningGenerator)
                    ? warningGenerator(dataModel)
                    : base.GenerateDataModelWarningTextSet(dataModel);
        }

        #region API operations

        /// <summary>
        /// Returns one user by ID, or null when none is found. Photo bytes are loaded only when the
        /// caller asks, and the last password change time is always filled in for a found user.
        /// </summary>
        [ItemCanBeNull]
        public async Task<ReadUserDTO> FetchUserForUserIDAsync(String userID, Boolean canRetrieveUserPhoto)
        {
            QueryDataModelParameters<ReadUserDTO> queryDataModelParameters =
                new QueryDataModelParameters<ReadUserDTO>(
                    _traceSource,
                    () =>
                    {
                        // Validation runs against a ReadUserDTO carrying only the requested ID,
                        // under the Read context.
                        return _userDataModelBuilder.ValidateDataModelAsync(new ReadUserDTO {UserID = userID},
                            Globals.ValidationContext.Read);
                    },
                    ApplicationResourceManager.ResourceString.ValidationResultNoObjectsFoundForUpdateRequestFailureText,
                    DTOValidationResult.Categories.Warning,
                    () => userID.ToString(CultureInfoDefinitions.InvariantCulture),
                    async () =>
                    {
                        // The builder is queried with a predicate on UserID; a missing user
                        // returns null, which the predicate below treats as a failure.
                        ReadUserDTO readUserDTO = await _userDataModelBuilder.FetchAsync(user => user.UserID == userID);
                        if (readUserDTO != null)
                        {
                            // Reading the photo from disk is skipped unless requested, which keeps
                            // ordinary lookups free of file I/O.
                            if (canRetrieveUserPhoto)
                                readUserDTO.UserPhotoBytes = await RetrieveUserPhotoAsync(readUserDTO.UserPhoto);

                            // Reuses the set-based filler with a one-element array, so a single
                            // fetch also costs one password date query.
                            await SetLastPasswordChangeDatePropertyForReadUserDtoSetElementsAsync(new[] {readUserDTO});
                        }

                        return readUserDTO;
                    },
                    queryResult => queryResult == null,
                    ApplicationResourceManager.ResourceString.ValidationResultNoObjectsFoundForUpdateRequestFailureText,
                    DTOValidationResult.Categories.Warning,
                    () => userID.ToString(CultureInfoDefinitions.InvariantCulture),
                    "User for User ID");

            // The name string identifies this operation to the tracing wrapper.
            return await this.QueryDataModelWithTracingAsync(queryDataModelParameters, "FetchUserForUserIDAsync");
        }

        /// <summary>
        /// Lists every user ordered by UserID and wraps the list in a full-results container with
        /// the filter and sort descriptions above. An empty or null list counts as a failure with
        /// the no-objects-found message.
        /// </summary>
        [ItemNotNull]
        [UsedImplicitly]
        public async Task<QueryResultsContainer<ReadUserDTO>> GetAllUsersAsync()
        {
            QueryDataModelParameters<IEnumerable<ReadUserDTO>> queryDataModelParameters =
                new QueryDataModelParameters<IEnumerable<ReadUserDTO>>(
                    _traceSource,
                    null,
                    ApplicationResourceManager.ResourceString.ValidationResultExceptionOccuredDuringRequestProcessingFailureText,
                    DTOValidationResult.Categories.Warning,
                    () => typeof(User).Name,
                    async () =>
                    {
                        // There is no validation step here (null delegate). Ordering happens in
                        // the builder's query, and the sort description sent back states the same
                        // order.
                        IEnumerable<ReadUserDTO> readUserDTOSet =
                            await _userDataModelBuilder.QueryAllAsync(query =>
                                query.OrderBy(user => user.UserID));

                        // The list is materialized so that the password dates are written onto the
                        // very objects that are returned.
                        List<ReadUserDTO> readUserDtoList =
                            readUserDTOSet
                                .EmptyEnumerableIfNull()
                                .ToList();

                        // One query covers all listed users, whatever their number.
                        await SetLastPasswordChangeDatePropertyForReadUserDtoSetElementsAsync(readUserDtoList);

                        return readUserDtoList;
                    },
                    queryResult => queryResult == null || !queryResult.Any(),
                    ApplicationResourceManager.ResourceString.ValidationResultNoObjectsFoundInStoreText,
                    DTOValidationResult.Categories.Warning,
                    () => typeof(User).Name,
                    "All Users");

            // Awaits the traced query, then packages its result with the static filter and sort
            // commands.
            return QueryResultsContainer<ReadUserDTO>.CreateForFullResultsQuery(
                await this.QueryDataModelWithTracingAsync(queryDataModelParameters, "GetAllUsersAsync"),
                _filterCommandGetAllUsersAsync,
                _sortCommandGetAllUsersAsync);
        }

        /// <summary>
        /// Creates a user and returns the new user ID produced by the insert procedure. Password
        /// checks join the DTO validation, and the photo file and the password are saved only after
        /// the insert transaction has returned.
        /// </summary>
        [ItemCanBeNull]
        public async Task<String> CreateUserAsync(CreateUserDTO createUserDTO)
        {
            QueryDataModelParameters<String> queryDataModelParameters =
                new QueryDataModelParameters<String>(
                    _traceSource,
                    async () =>
                    {
                        // Validation first runs the builder's create rules on the DTO.
                        DTOValidationResults results =
                            await _userDataModelBuilder.ValidateDataModelAsync(createUserDTO,
                                Globals.ValidationContext.Create);

                        // A null password skips the complexity checks entirely, so a user can be
                        // created without one. When present, the same password is passed for both
                        // of the last two arguments.
                        IEnumerable<PasswordValidationResult> passwordValidationResults =
                            createUserDTO.Password != null
                                ? await _passwordComplexityValidator.ValidatePassword(createUserDTO.UserID,
                                    createUserDTO.Password, createUserDTO.Password)
                                : Enumerable.Empty<PasswordValidationResult>();

                        // Every password failure is appended as a Critical InvalidValue result
                        // after the builder's own results, so one response can report both kinds
                        // of problem.
                        results.ValidationResults = results.ValidationResults
                            .Concat(passwordValidationResults.Select(m =>
                                new DTOValidationResult(DTOValidationResult.Categories.InvalidValue,
                                    DTOValidationResult.Severities.Critical, ToResourceString(m))).ToList()).ToList();

                        return results;
                    },
                    ApplicationResourceManager.ResourceString.ValidationResultExceptionOccuredDuringRequestProcessingFailureText,
                    DTOValidationResult.Categories.None,
                    () => Globals.EntityName.User.ToString(),
                    async () =>
                    {
                        // The image format is detected once, outside the retry loop, so a retried
                        // transaction does not decode the image again.
                        String userPhotoImageFileExtension = GetUserPhotoImageFileExtension(createUserDTO);
                        // The insert runs inside the repository's retry loop, with the attempt
                        // count and delay taken from settings.
                        String createdUserID =
                            await Container.Repository.ExecuteTransactionWithRetryLoopAsync<String>(async () =>
                            {
                                // Traced on every attempt, so retries show up as repeated entries.
                                _traceSource.TraceEvent(TraceEventType.Information, CommonSettings.Default.GenericTraceSourceEventID, Utilities.TraceTextWithThreadIDGenerator("Executing transaction loop iteration for CreateUserAsync."));

                                // Each attempt enlists in the ambient transaction with the
                                // isolation level configured for user creation.
                                UnitOfWorkOptions unitOfWorkOptions =
                                    UnitOfWorkOptions.Create(
                                        UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.EnlistInAmbientTransaction,
                                        CommonSettings.Default.TransactionIsolationLevelForCreateUser);

                                // The procedure is expected to return at most one value, the new
                                // ID. SingleOrDefault gives null when it returns nothing, which
                                // the failure predicate then rejects.
                                return (await
                                        Container.Repository
                                            .ExecuteStoredProcedureAsync<String>(
                                                CommonSettings.Default.InsertUserStoredProcedureName,
                                                GenerateStoredProcedureParametersForCreateUser(createUserDTO,
                                                    userPhotoImageFileExtension), unitOfWorkOptions))
                                    .Results
                                    .SingleOrDefault();
                            },
                            CommonSettings.Default.CreateUserTransactionRetryAttempts,
                            CommonSettings.Default.CreateUserTransactionRetryDelayInMilliseconds);

                        // The photo file is written only when bytes were supplied, and only after
                        // the insert, because the file name needs the new user ID.
                        if (!createUserDTO.UserPhotoBytes.IsNullOrEmpty())
                            await StoreUserPhotoAsync(createUserDTO, createdUserID,
                                userPhotoImageFileExtension ?? CommonSettings.Default.DefaultUserPhotoFileExtension);

                         // The password is saved last, under the created ID, with "API" as the
                         // third argument.
                         if (createUserDTO.Password != null) {
                            await _passwordManager.SavePassword (
                                createdUserID,
                                createUserDTO.Password,
                                "API"
                            );
                         }

                        // The ID returned here is checked by QueryResultFailureFunc; null or blank
                        // marks the creation as failed.
                        return createdUserID;
                    },
                    QueryResultFailureFunc,
                    ApplicationResourceManager.ResourceString.ValidationResultNoObjectsCreatedInStoreFailureText,
                    DTOValidationResult.Categories.None,
                    () => Globals.EntityName.User.ToString(),
                    "User Creation");

            return await this.QueryDataModelWithTracingAsync(queryDataModelParameters, "CreateUserAsync");
        }

        /// <summary>
        /// Updates a user through the update procedure. It then adjusts the photo file and raises a
        /// profile change notice when the procedure reports a changed property or a different email
        /// address.
        /// </summary>
        [ItemCanBeNull]
        public async Task<String> UpdateUserAsync(UpdateUserDTO updateUserDTO)
        {
            QueryDataModelParameters<String> queryDataModelParameters =
                new QueryDataModelParameters<String>(
                    _traceSource,
                    () => _userDataModelBuilder.ValidateDataModelAsync(updateUserDTO, Globals.ValidationContext.Update),
                    ApplicationResourceManager.ResourceString.ValidationResultExceptionOccuredDuringRequestProcessingFailureText,
                    DTOValidationResult.Categories.None,
                    () => Globals.EntityName.User.ToString(),
                    async () =>
                    {
                        // As in create, the format is detected once before the retry loop.
                        String userPhotoImageFileExtension = GetUserPhotoImageFileExtension(updateUserDTO);
                        // The update procedure returns a change notification row instead of a bare
                        // ID; a missing row leaves the result null.
                        ProfileChangeNotification userUpdateResult =
                            await Container.Repository.ExecuteTransactionWithRetryLoopAsync<ProfileChangeNotification>(async () =>
                            {
                                _traceSource.TraceEvent(TraceEventType.Information, CommonSettings.Default.GenericTraceSourceEventID, Utilities.TraceTextWithThreadIDGenerator("Executing transaction loop iteration for UpdateUserAsync."));

                                UnitOfWorkOptions unitOfWorkOptions =
                                    UnitOfWorkOptions.Create(
                                        UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.EnlistInAmbientTransaction,
                                        CommonSettings.Default.TransactionIsolationLevelForUpdateUser);

                                // Each attempt enlists in the ambient transaction with the update
                                // isolation level from settings.
                                return (await
                                        Container.Repository.ExecuteStoredProcedureAsync<ProfileChangeNotification>(
                                            CommonSettings.Default.UpdateUserStoredProcedureName,
                                            GenerateStoredProcedureParametersForUpdateUser(updateUserDTO,
                                                userPhotoImageFileExtension), unitOfWorkOptions)).Results
                                    .SingleOrDefault();
                            },
                            CommonSettings.Default.UpdateUserTransactionRetryAttempts,
                            CommonSettings.Default.UpdateUserTransactionRetryDelayInMilliseconds);

                        // A null notification gives a null ID, which the failure predicate
                        // rejects.
                        String updatedUserID = userUpdateResult?.UserId;

                        // Non-null bytes produce a non-empty "."-prefixed extension and take the
                        // store branch, which writes only non-empty bytes. Null bytes take the
                        // delete branch and remove the existing photo file.
                        if (!String.IsNullOrEmpty(userPhotoImageFileExtension))
                            await StoreUserPhotoAsync(updateUserDTO, updatedUserID, userPhotoImageFileExtension);
                        else if (updateUserDTO.UserPhotoBytes == null)
                            DeleteUserPhoto(updatedUserID,
                                userPhotoImageFileExtension ?? CommonSettings.Default.DefaultUserPhotoFileExtension);

                        // Emails are compared case-insensitively with null treated as empty. For
                        // example, "Abc" and "abc" count as unchanged, so only PropertyChanged can
                        // trigger the notice. When the notification is null both sides are empty
                        // and nothing is raised.
                        if ((userUpdateResult?.PropertyChanged ?? false) ||
                            !(userUpdateResult?.OldEmail ?? "").Equals(userUpdateResult?.NewEmail ?? "",
                                StringComparison
                                    .InvariantCultureIgnoreCase)) {
                            // The interactor receives the old and new email, the property flag and
                            // the DTO's ModifiedBy value.
                            await Container.UserInteractor.OnProfileChange(updatedUserID,
                                userUpdateResult.OldEmail, userUpdateResult.NewEmail, userUpdateResult.PropertyChanged,
                                updateUserDTO.ModifiedBy);
                        }

                        // The returned ID comes from the procedure's result, not from the request
                        // DTO.
                        return updatedUserID;
                    },
                    QueryResultFailureFunc,
                    ApplicationResourceManager.ResourceString.ValidationResultNoObjectsUpdatedInStoreFailureText,
                    DTOValidationResult.Categories.None,
                    () => Globals.EntityName.User.ToString(),
                    "User Update");

            return await this.QueryDataModelWithTracingAsync(queryDataModelParameters, "UpdateUserAsync");
        }

        /// <summary>
        /// Changes a user's password. Validation here consists only of the complexity rules; no
        /// other DTO validation runs.
        /// </summary>
        [ItemCanBeNull]
        public async Task<String> UpdateUserPasswordAsync(UpdateUserPasswordDTO updateUserPasswordDTO)
        {
            QueryDataModelParameters<String> queryDataModelParameters =
                new QueryDataModelParameters<String>(
                    _traceSource,
                    async () =>
                    {
                        // As in create, the same password is passed for both of the last two
                        // arguments.
                        var passwordValidationResults = await _passwordComplexityValidator.ValidatePassword(
                            updateUserPasswordDTO.UserID, updateUserPasswordDTO.Password,
                            updateUserPasswordDTO.Password);

                        // Each rule failure becomes a Critical InvalidValue result with its
                        // localized message.
                        return new DTOValidationResults()
                        {
                            ValidationResults = passwordValidationResults.Select(m =>
                                new DTOValidationResult(DTOValidationResult.Categories.InvalidValue,
                                    DTOValidationResult.Severities.Critical, ToResourceString(m))).ToList()
                        };
                    },
                    ApplicationResourceManager.ResourceString.ValidationResultExceptionOccuredDuringRequestProcessingFailureText,
                    DTOValidationResult.Categories.None,
                    () => Globals.EntityName.User.ToString(),
                    async () =>
                    {
                       // The password is saved through the password manager directly, outside the
                       // repository's retry loop, again with "API" as the third argument.
                       await _passwordManager.SavePassword (
                           updateUserPasswordDTO.UserID,
                           updateUserPasswordDTO.Password,
                           "API"
                       );

                       // Returns the request's own ID, so the failure predicate rejects only a
                       // blank ID in the request.
                       return updateUserPasswordDTO.UserID;

                    },
                    QueryResultFailureFunc,
                    ApplicationResourceManager.ResourceString.ValidationResultNoObjectsUpdatedInStoreFailureText,
                    DTOValidationResult.Categories.None,
                    () => Globals.EntityName.User.ToString(),
                    "User Password Update");

            return await this.QueryDataModelWithTracingAsync(queryDataModelParameters, "UpdateUserPasswordAsync");
        }

        /// <summary>
        /// Inactivates a user through the inactivate procedure and returns the ID it reports. This
        /// operation has no file or notification steps.
        /// </summary>
        [ItemCanBeNull]
        public async Task<String> InactivateUserAsync(InactivateUserDTO inactivateUserDTO)
        {
            QueryDataModelParameters<String> queryDataModelParameters =
                new QueryDataModelParameters<String>(
                    _traceSource,
                    () => _userDataModelBuilder.ValidateDataModelAsync(inactivateUserDTO,
                        Globals.ValidationContext.Inactivate),
                    ApplicationResourceManager.ResourceString.ValidationResultExceptionOccuredDuringRequestProcessingFailureText,
                    DTOValidationResult.Categories.None,
                    () => Globals.EntityName.User.ToString(),
                    () => Container.Repository.ExecuteTransactionWithRetryLoopAsync<String>(async () =>
                    {
                        // Traced on every attempt of the retry loop.
                        _traceSource.TraceEvent(TraceEventType.Information, CommonSettings.Default.GenericTraceSourceEventID, Utilities.TraceTextWithThreadIDGenerator("Executing transaction loop iteration for InactivateUserAsync."));

                        // Enlists in the ambient transaction with the isolation level configured
                        // for inactivation.
                        UnitOfWorkOptions unitOfWorkOptions =
                            UnitOfWorkOptions.Create(
                                UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.EnlistInAmbientTransaction,
                                CommonSettings.Default.TransactionIsolationLevelForInactivateUser);

                        // At most one result is expected; none gives null, which the failure
                        // predicate rejects as nothing deleted.
                        return (await Container.Repository.ExecuteStoredProcedureAsync<String>(
                                CommonSettings.Default.InactivateUserStoredProcedureName,
                                GenerateStoredProcedureParametersForInactivateUser(inactivateUserDTO), unitOfWorkOptions))
                            .Results.SingleOrDefault();
                    },
                    CommonSettings.Default.InactivateUserTransactionRetryAttempts,
                    CommonSettings.Default.InactivateUserTransactionRetryDelayInMilliseconds),
                    QueryResultFailureFunc,
                    ApplicationResourceManager.ResourceString.ValidationResultNoObjectsDeletedFromStoreFailureText,
                    DTOValidationResult.Categories.None, () => Globals.EntityName.User.ToString(),
                    "User Inactivation");

            return await this.QueryDataModelWithTracingAsync(queryDataModelParameters, "InactivateUserAsync");
        }

        #endregion

		#region Cleanup

        /// <summary>
        /// Records disposal, then lets the base class release what it holds.
        /// </summary>
        protected override void Dispose(Boolean isDisposing)
        {
            _isDisposed = true;
            base.Dispose(isDisposing);
        }

        #endregion

        #region LastPasswordChangeDateRow

        /// <summary>
        /// Row shape for the password date query; the property names match the query's column
        /// aliases UserId and LastPasswordChangeDate.
        /// </summary>
        private class LastPasswordChangeDateRow
        {
            [CanBeNull]
            public String UserId { get; set; }

            /// <summary>
            /// Null for users with no password rows, because of the left join in the query.
            /// </summary>
            public DateTime? LastPasswordChangeDate { get; set; }
        }

        #endregion
    }
}
