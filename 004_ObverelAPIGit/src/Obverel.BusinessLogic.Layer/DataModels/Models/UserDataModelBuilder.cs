/*
 * Validates user data-transfer objects before the business layer acts on them, picking a set of
 * checks from a validation context. ValidateDataModelAsync is the single public entry point. It
 * first runs field checks shared by create and update requests, then sends the object to one
 * context-specific validator. Each validator adds errors to one shared DTOValidationResults and
 * never throws for bad input. Create and update send key fields to a validation stored procedure,
 * while password change and inactivation only ask the base class whether the user ID exists.
 * Property names used as parameter keys and in error messages are resolved once into static
 * fields.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Obverel.DataModels
{
    public class UserDataModelBuilder : DataModelBuilderBase<ReadUserDTO, User>, IUserDataModelBuilder, IDataModelBuilderAsync<ReadUserDTO, User>
    {
        #region Constants

        /// <summary>
        /// Read once, when the type is first initialized, from the configured option string; later
        /// changes to the setting are not seen until the process restarts. RemoveEmptyEntries drops
        /// the empty pieces that adjacent or trailing delimiters would produce, so a blank entry
        /// can never count as a valid RedirectTo value.
        /// </summary>
        static readonly string[] _validRedirectToValues = CommonSettings.Default.ValidRedirectToOptionValues.Split(Globals.TextDelimiters, StringSplitOptions.RemoveEmptyEntries);
        /// <summary>
        /// Comma-joined copy of the allowed values, shown in the RedirectTo error message. For
        /// example, a split that yields "A" and "B" gives "A,B" whatever delimiters the setting
        /// itself used.
        /// </summary>
        static readonly string _validRedirectToOptionValuesAsText = String.Join(",", _validRedirectToValues);

        /// <summary>
        /// Type and property names are resolved from lambda expressions once and cached here, so no
        /// reflection runs for each request. They are internal so other types in this assembly can
        /// use the same keys and messages.
        /// </summary>
        internal static readonly string CreateUserDTOClassName = typeof(CreateUserDTO).Name;
        /// <summary>
        /// Used as a stored-procedure parameter key in ValidateForCreateUserAsync, so the key text
        /// depends on the name this resolves to.
        /// </summary>
        internal static readonly string CreateUserDTOUserIDPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.UserID);
        internal static readonly string CreateUserDTOUserTypeIDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserTypeID);
        internal static readonly string CreateUserDTOPasswordPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.Password);
        internal static readonly string CreateUserDTOFirstNamePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.FirstName);
        internal static readonly string CreateUserDTOLastNamePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.LastName);
        internal static readonly string CreateUserDTODisplayNamePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.DisplayName);
        internal static readonly string CreateUserDTOAddress1PropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.Address1);
        internal static readonly string CreateUserDTOAddress2PropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.Address2);
        internal static readonly string CreateUserDTOCityPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.City);
        internal static readonly string CreateUserDTOStatePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.State);
        internal static readonly string CreateUserDTOZIPCodePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.ZipCode);
        internal static readonly string CreateUserDTOCountryPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.Country);
        internal static readonly string CreateUserDTOEmailAddressPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.EmailAddress);
        internal static readonly string CreateUserDTOPagerPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.Pager);
        internal static readonly string CreateUserDTOPhonePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.Phone);
        internal static readonly string CreateUserDTOOrganizationIDPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.OrganizationID);
        internal static readonly string CreateUserDTODepartmentIDPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.DepartmentID);
        internal static readonly string CreateUserDTOLocationIDPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.LocationID);
        internal static readonly string CreateUserDTOIsActivePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.IsActive);
        internal static readonly string CreateUserDTOShouldShowDebugPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.ShouldShowDebug);
        internal static readonly string CreateUserDTOIsSysAdminPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.IsSysAdmin);
        internal static readonly string CreateUserDTOCreatedByPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.CreatedBy);
        internal static readonly string CreateUserDTOCreatedDatePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.CreatedDate);
        internal static readonly string CreateUserDTOModifiedByPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.ModifiedBy);
        internal static readonly string CreateUserDTOModifiedDatePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.ModifiedDate);
        internal static readonly string CreateUserDTOLastLoginDatePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.LastLoginDate);
        internal static readonly string CreateUserDTOCannotLoginPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.CannotLogin);
        internal static readonly string CreateUserDTOHasNoAuthenticationPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.HasNoAuthentication);
        internal static readonly string CreateUserDTOLastPasswordChangePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.LastPasswordChange);
        internal static readonly string CreateUserDTOLoginAttemptsPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.LoginAttempts);
        internal static readonly string CreateUserDTOUserDefined1IDPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.UserDefined1ID);
        internal static readonly string CreateUserDTOUserDefined1PropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.UserDefined1);
        internal static readonly string CreateUserDTOUserDefined2IDPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.UserDefined2ID);
        internal static readonly string CreateUserDTOUserDefined2PropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.UserDefined2);
        internal static readonly string CreateUserDTOUserDefined3IDPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.UserDefined3ID);
        internal static readonly string CreateUserDTOUserDefined3PropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.UserDefined3);
        internal static readonly string CreateUserDTOUserDefinedDatePropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.UserDefinedDate);
        internal static readonly string CreateUserDTOTimeZoneIDPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.TimeZoneID);
        internal static readonly string CreateUserDTODoesTimeZoneUseDaylightSavingsPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.DoesTimeZoneUseDaylightSavings);
        internal static readonly string CreateUserDTOHomePageIDPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.HomePageID);
        internal static readonly string CreateUserDTODashboardReloadPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.DashboardReload);
        internal static readonly string CreateUserDTOShouldDashboardShowTimerPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.ShouldDashboardShowTimer);
        internal static readonly string CreateUserDTODashboardDefaultClassPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.DashboardDefaultClass);
        /// <summary>
        /// A literal string, unlike its neighbours, so it is not tied to any member expression.
        /// </summary>
        internal static readonly string CreateUserDTOUserPhotoPropertyName = "UserPhoto";
        internal static readonly string CreateUserDTODashboardDefaultMonthsPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.DashboardDefaultMonths);
        /// <summary>
        /// Used as the property name in the RedirectTo error for both create and update objects,
        /// since that check runs on the shared base type.
        /// </summary>
        internal static readonly string CreateUserDTORedirectToPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.RedirectTo);
        internal static readonly string CreateUserDTOListFormatPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.ListFormat);
        internal static readonly string CreateUserDTODefaultIssueHubTabIdPropertyName = StaticReflection.GetMemberName((CreateUserDTO x) => x.DefaultIssueHubTabId);

        /// <summary>
        /// Names the property that gets an error when an inactivation targets a user ID that does
        /// not exist.
        /// </summary>
        internal static readonly string InactivateUserDTOUserIDPropertyName = StaticReflection.GetMemberName((InactivateUserDTO x) => x.UserID);

        /// <summary>
        /// Update-side names, used as parameter keys in ValidateForUpdateUserAsync; the create path
        /// also borrows the UserNumber key from this group.
        /// </summary>
        internal static readonly string UpdateUserDTOClassName = typeof(UpdateUserDTO).Name;
        internal static readonly string UpdateUserDTOUserIDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserID);
        internal static readonly string UpdateUserDTOUserTypeIDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserTypeID);
        internal static readonly string UpdateUserDTOUserNumberPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserNumber);
        internal static readonly string UpdateUserDTOFirstNamePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.FirstName);
        internal static readonly string UpdateUserDTOLastNamePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.LastName);
        internal static readonly string UpdateUserDTODisplayNamePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.DisplayName);
        internal static readonly string UpdateUserDTOAddress1PropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.Address1);
        internal static readonly string UpdateUserDTOAddress2PropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.Address2);
        internal static readonly string UpdateUserDTOCityPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.City);
        internal static readonly string UpdateUserDTOStatePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.State);
        internal static readonly string UpdateUserDTOZIPCodePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.ZipCode);
        internal static readonly string UpdateUserDTOCountryPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.Country);
        internal static readonly string UpdateUserDTOEmailAddressPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.EmailAddress);
        internal static readonly string UpdateUserDTOPagerPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.Pager);
        internal static readonly string UpdateUserDTOPhonePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.Phone);
        internal static readonly string UpdateUserDTOOrganizationIDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.OrganizationID);
        internal static readonly string UpdateUserDTODepartmentIDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.DepartmentID);
        internal static readonly string UpdateUserDTOLocationIDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.LocationID);
        internal static readonly string UpdateUserDTOIsActivePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.IsActive);
        internal static readonly string UpdateUserDTOShouldShowDebugPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.ShouldShowDebug);
        internal static readonly string UpdateUserDTOIsSysAdminPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.IsSysAdmin);
        internal static readonly string UpdateUserDTOCreatedByPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.CreatedBy);
        internal static readonly string UpdateUserDTOCreatedDatePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.CreatedDate);
        internal static readonly string UpdateUserDTOModifiedByPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.ModifiedBy);
        internal static readonly string UpdateUserDTOModifiedDatePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.ModifiedDate);
        internal static readonly string UpdateUserDTOLastLoginDatePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.LastLoginDate);
        internal static readonly string UpdateUserDTOCannotLoginPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.CannotLogin);
        internal static readonly string UpdateUserDTOHasNoAuthenticationPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.HasNoAuthentication);
        internal static readonly string UpdateUserDTOLastPasswordChangePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.LastPasswordChange);
        internal static readonly string UpdateUserDTOLoginAttemptsPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.LoginAttempts);
        internal static readonly string UpdateUserDTOUserDefined1IDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserDefined1ID);
        internal static readonly string UpdateUserDTOUserDefined1PropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserDefined1);
        internal static readonly string UpdateUserDTOUserDefined2IDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserDefined2ID);
        internal static readonly string UpdateUserDTOUserDefined2PropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserDefined2);
        internal static readonly string UpdateUserDTOUserDefined3IDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserDefined3ID);
        internal static readonly string UpdateUserDTOUserDefined3PropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserDefined3);
        internal static readonly string UpdateUserDTOUserDefinedDatePropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.UserDefinedDate);
        internal static readonly string UpdateUserDTOTimeZoneIDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.TimeZoneID);
        internal static readonly string UpdateUserDTODoesTimeZoneUseDaylightSavingsPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.DoesTimeZoneUseDaylightSavings);
        internal static readonly string UpdateUserDTOHomePageIDPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.HomePageID);
        internal static readonly string UpdateUserDTODashboardReloadPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.DashboardReload);
        internal static readonly string UpdateUserDTOShouldDashboardShowTimerPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.ShouldDashboardShowTimer);
        internal static readonly string UpdateUserDTODashboardDefaultClassPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.DashboardDefaultClass);
        internal static readonly string UpdateUserDTOUserPhotoPropertyName = "UserPhoto";
        internal static readonly string UpdateUserDTODashboardDefaultMonthsPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.DashboardDefaultMonths);
        internal static readonly string UpdateUserDTORedirectToPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.RedirectTo);
        internal static readonly string UpdateUserDTOListFormatPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.ListFormat);
        internal static readonly string UpdateUserDTODefaultIssueHubTabIdPropertyName = StaticReflection.GetMemberName((UpdateUserDTO x) => x.DefaultIssueHubTabId);

        /// <summary>
        /// Names the property that gets an error when a password change targets a user ID that does
        /// not exist.
        /// </summary>
        internal static readonly string UpdateUserPasswordDTOUserIDPropertyName = StaticReflection.GetMemberName((UpdateUserPasswordDTO x) => x.UserID);
        internal static readonly string UpdateUserPasswordDTOPasswordPropertyName = StaticReflection.GetMemberName((UpdateUserPasswordDTO x) => x.Password);

        /// <summary>
        /// Resolved on the shared base type because the empty-photo check runs on any create or
        /// update object derived from it.
        /// </summary>
        internal static readonly string UserDTOPropertiesBaseUserPhotoBytesPropertyName = StaticReflection.GetMemberName((UserDTOPropertiesBase x) => x.UserPhotoBytes);

        #endregion

        #region Constructors

        /// <summary>
        /// Holds no state of its own; the dependency container and mapper go straight to the base
        /// class, which provides ValidateObject, ValidateProperty, ValidateExistence and
        /// ExecuteValidationStoredProcedure.
        /// </summary>
        public UserDataModelBuilder(IDataModelBuilderDependencyContainer<User> dataModelBuilderDependencyContainer, IMapper mapper) : base(dataModelBuilderDependencyContainer, mapper) { }

        #endregion

        #region Private Methods

        /// <summary>
        /// Read-by-ID check, run synchronously and wrapped in Task.Run by the caller. It only
        /// requires that UserID is present.
        /// </summary>
        private void ValidateForReadForUserID(ReadUserDTO userDTO, DTOValidationResults validationResults)
        {
            // Uses IsNullOrEmpty, not IsNullOrWhiteSpace, so a UserID of "   " passes here. Only
            // null or "" produces the UserIDCannotBeBlank error.
            ValidateProperty<ReadUserDTO>(userDTO, (dto) => { return !String.IsNullOrEmpty(dto.UserID); }, validationResults, ApplicationResourceManager.ResourceString.UserIDCannotBeBlank, StaticReflection.GetMemberName((ReadUserDTO dto) => dto.UserID));
        }

        /// <summary>
        /// Update validation in two steps: object-level checks, then the database validation
        /// procedure. No errors from the first step stop the second, so one call can report both
        /// kinds.
        /// </summary>
        private async Task ValidateForUpdateUserAsync(UpdateUserDTO updateUserDTO, DTOValidationResults validationResults)
        {
            // Adds any errors to validationResults rather than returning them, so later steps
            // append to the same list.
            ValidateObject(updateUserDTO, validationResults);

            // The procedure gets the context name plus identifier and foreign-key style fields
            // only; names, addresses and other free-text fields are not sent. "ValidationContext"
            // carries the enum name, here "DTO_Update", so the same procedure can tell an update
            // from a create.
            Dictionary<string, object?> parameters = new Dictionary<string, object?>()
            {
                { "ValidationContext", Globals.ValidationContext.DTO_Update.ToString() },
                { UpdateUserDTOUserIDPropertyName, updateUserDTO.UserID },
                { UpdateUserDTOUserNumberPropertyName, updateUserDTO.UserNumber },
                { UpdateUserDTOUserTypeIDPropertyName, updateUserDTO.UserTypeID },
                { UpdateUserDTOLocationIDPropertyName, updateUserDTO.LocationID },
                { UpdateUserDTODepartmentIDPropertyName, updateUserDTO.DepartmentID },
                { UpdateUserDTOOrganizationIDPropertyName, updateUserDTO.OrganizationID },
                { UpdateUserDTOCreatedByPropertyName, updateUserDTO.CreatedBy },
                { UpdateUserDTOModifiedByPropertyName, updateUserDTO.ModifiedBy },
                { UpdateUserDTOTimeZoneIDPropertyName, updateUserDTO.TimeZoneID },
                { UpdateUserDTOHomePageIDPropertyName, updateUserDTO.HomePageID },
            };

            // The procedure name comes from settings and is shared with the create path; only the
            // context value and UserNumber differ between the two calls.
            await ExecuteValidationStoredProcedure(CommonSettings.Default.ValidateUserDataStoredProcedureName, parameters, validationResults);
        }

        /// <summary>
        /// Mirror of the update validator for new users, using the same procedure and the same
        /// parameter keys.
        /// </summary>
        private async Task ValidateForCreateUserAsync(CreateUserDTO createUserDTO, DTOValidationResults validationResults)
        {
            ValidateObject(createUserDTO, validationResults);
            // The parameter set has the same keys as the update path. Create objects have no
            // UserNumber here, so that key is always sent with null. This keeps the procedure's
            // parameter list identical for both contexts.
            Dictionary<string, object?> parameters = new Dictionary<string, object?>()
            {
                { "ValidationContext", Globals.ValidationContext.DTO_Create.ToString() },
                { CreateUserDTOUserIDPropertyName, createUserDTO.UserID },
                { UpdateUserDTOUserNumberPropertyName, null },
                { CreateUserDTOUserTypeIDPropertyName, createUserDTO.UserTypeID },
                { CreateUserDTOLocationIDPropertyName, createUserDTO.LocationID },
                { CreateUserDTODepartmentIDPropertyName, createUserDTO.DepartmentID },
                { CreateUserDTOOrganizationIDPropertyName, createUserDTO.OrganizationID },
                { CreateUserDTOCreatedByPropertyName, createUserDTO.CreatedBy },
                { CreateUserDTOModifiedByPropertyName, createUserDTO.ModifiedBy },
                { CreateUserDTOTimeZoneIDPropertyName, createUserDTO.TimeZoneID },
                { CreateUserDTOHomePageIDPropertyName, createUserDTO.HomePageID },
            };

            await ExecuteValidationStoredProcedure(CommonSettings.Default.ValidateUserDataStoredProcedureName, parameters, validationResults);
        }

        /// <summary>
        /// A password change only needs the user to exist; the password value itself is not checked
        /// here beyond what ValidateObject does.
        /// </summary>
        private async Task ValidateForUpdateUserPasswordAsync(UpdateUserPasswordDTO updateUserPasswordDTO, DTOValidationResults validationResults)
        {
            ValidateObject(updateUserPasswordDTO, validationResults);
            // Only UserID is filled in, so the existence check looks up the user and nothing else.
            EntityExistenceCheckParametersModel checkParamsModel = new EntityExistenceCheckParametersModel() { UserID = updateUserPasswordDTO.UserID };
            EntityExistenceCheckResults checkResultsModel = await ValidateExistence(checkParamsModel);
            // One error is added when the user is missing; the method still returns normally, so
            // the caller reads the outcome from validationResults.
            if (!checkResultsModel.DoesUserIDExist)
            {
                // The error is tagged with the password object's UserID property name, so it is
                // reported against the field the caller supplied.
                validationResults.ValidationResults.Add(new DTOValidationResult(DTOValidationResult.Categories.Validation, DTOValidationResult.Severities.Error, ApplicationResourceManager.ResourceString.UserIDDoesNotExist, UpdateUserPasswordDTOUserIDPropertyName));
            }
        }

        /// <summary>
        /// Same shape as the password validator: object checks, then a user-existence lookup keyed
        /// on UserID.
        /// </summary>
        private async Task ValidateForInactivateUserAsync(InactivateUserDTO inactivateUserDTO, DTOValidationResults validationResults)
        {
            ValidateObject(inactivateUserDTO, validationResults);
            EntityExistenceCheckParametersModel checkParamsModel = new EntityExistenceCheckParametersModel() { UserID = inactivateUserDTO.UserID };
            // Awaited before the flag is read, because the result comes from the base class's
            // asynchronous lookup.
            EntityExistenceCheckResults checkResultsModel = await ValidateExistence(checkParamsModel);
            if (!checkResultsModel.DoesUserIDExist)
            {
                // Reported against the inactivation object's UserID property, so a missing user
                // shows up as a field error.
                validationResults.ValidationResults.Add(new DTOValidationResult(DTOValidationResult.Categories.Validation, DTOValidationResult.Severities.Error, ApplicationResourceManager.ResourceString.UserIDDoesNotExist, InactivateUserDTOUserIDPropertyName));
            }
        }
        #endregion Private Methods

        /// <summary>
        /// Lets one switch in ValidateDataModelAsync call a strongly typed validator. The object is
        /// matched against T at runtime; on a match the validator runs with the cast value.
        /// </summary>
        private async Task ValidateSpecificDataModelAsync<T>(DTOBase dtoBase, Func<T, DTOValidationResults, Task> validatorAsync, DTOValidationResults validationResults) where T : DTOBase
        {
            switch (dtoBase)
            {
                // Derived types of T also match, because the pattern is a type test, not an exact
                // type comparison.
                case T t:
                    await validatorAsync(t, validationResults);
                    break;
                default:
                    // On a type mismatch no validator runs. The only result is this
                    // UnexpectedModelType error, built from the message arguments written here.
                    validationResults.ValidationResults.Add(new DTOValidationResult(DTOValidationResult.Categories.Validation, DTOValidationResult.Severities.Error, ApplicationResourceManager.ResourceString.UnexpectedModelType, typeof(CreateUserDTO).Name, dtoBase.GetType().Name, Enum.GetName(typeof(Globals.ValidationContext), Globals.ValidationContext.DTO_Create)));
                    break;
            }
        }

        #region Public Methods

        /// <summary>
        /// Public entry point. It always returns a new, non-null results object; callers decide on
        /// success by whether it holds errors. The first switch runs checks common to create and
        /// update, and the second runs the validator for the specific context. Both write to the
        /// same list, so shared-field errors come before the context-specific ones.
        /// </summary>
        public override async Task<DTOValidationResults> ValidateDataModelAsync(DTOBase userDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();

            // Only create and update contexts reach the shared field checks; every other context
            // skips straight to the second switch.
            switch (validationContext)
            {
                case Globals.ValidationContext.DTO_Create:
                case Globals.ValidationContext.DTO_Update:
                    {
                        // Objects not derived from UserDTOPropertiesBase fall through with no
                        // error here. A wrong type is caught later by
                        // ValidateSpecificDataModelAsync.
                        switch (userDTO)
                        {
                            case UserDTOPropertiesBase userDTOPropertiesBase:
                                {
                                    // RedirectTo must be non-blank and equal one configured value
                                    // exactly. The == comparison is ordinal and case-sensitive, so
                                    // with allowed values "Home" and "Admin", "home" fails. Blank
                                    // or whitespace values fail before the list is searched.
                                    if (String.IsNullOrWhiteSpace(userDTOPropertiesBase.RedirectTo) || !_validRedirectToValues.Any(x => x == userDTOPropertiesBase.RedirectTo))
                                    {
                                        validationResults.ValidationResults.Add(new DTOValidationResult(DTOValidationResult.Categories.Argument, DTOValidationResult.Severities.Error, ApplicationResourceManager.ResourceString.PropertyDoesNotContainRequiredValues, CreateUserDTORedirectToPropertyName, userDTO.GetType().Name, _validRedirectToOptionValuesAsText));
                                    }

                                    // A null photo means none was supplied and is accepted. A
                                    // non-empty array is accepted too. Only a present but
                                    // zero-length array is rejected.
                                    if (userDTOPropertiesBase.UserPhotoBytes != null && userDTOPropertiesBase.UserPhotoBytes.Length == 0)
                                    {
                                        validationResults.ValidationResults.Add(new DTOValidationResult(DTOValidationResult.Categories.Argument, DTOValidationResult.Severities.Error, ApplicationResourceManager.ResourceString.PropertyCannotBeZeroLengthArray, UserDTOPropertiesBaseUserPhotoBytesPropertyName, userDTO.GetType().Name));
                                    }
                                    break;
                                }
                        }
                        break;
                    }
            }

            // The second switch chooses the validator from the context. For create and update it
            // runs even when the shared checks above have already added errors.
            switch (validationContext)
            {
                case Globals.ValidationContext.DTO_Read_With_ID:
                    // The read check is synchronous, so Task.Run moves it onto the thread pool to
                    // fit the async signature. The as-cast gives null when the object is not a
                    // ReadUserDTO.
                    await Task.Run(() => { ValidateForReadForUserID(userDTO as ReadUserDTO, validationResults); });
                    break;
                case Globals.ValidationContext.DTO_Update:
                    // Each case pairs a context with its DTO type. Passing a mismatched object
                    // produces an UnexpectedModelType error instead of an exception.
                    await ValidateSpecificDataModelAsync<UpdateUserDTO>(userDTO, ValidateForUpdateUserAsync, validationResults);
                    break;
                case Globals.ValidationContext.DTO_UpdatePassword:
                    await ValidateSpecificDataModelAsync<UpdateUserPasswordDTO>(userDTO, ValidateForUpdateUserPasswordAsync, validationResults);
                    break;
                case Globals.ValidationContext.DTO_Create:
                    await ValidateSpecificDataModelAsync<CreateUserDTO>(userDTO, ValidateForCreateUserAsync, validationResults);
                    break;
                case Globals.ValidationContext.DTO_Inactivate:
                    await ValidateSpecificDataModelAsync<InactivateUserDTO>(userDTO, ValidateForInactivateUserAsync, validationResults);
                    break;
                // Any context without its own case gets one General error naming the object type
                // the code picks for that context. Nothing else is validated in this case.
                default:
                    {
                        string parameterTypeName;

                        switch (validationContext)
                        {
                            case Globals.ValidationContext.DTO_Create:
                                parameterTypeName = typeof(CreateUserDTO).Name;
                                break;
                            case Globals.ValidationContext.DTO_Inactivate:
                                parameterTypeName = typeof(InactivateUserDTO).Name;
                                break;
                            case Globals.ValidationContext.DTO_Read_With_ID:
                                parameterTypeName = typeof(ReadUserDTO).Name;
                                break;
                            default:
                                // nameof yields the literal text "userDTO", the parameter's name,
                                // not the runtime type's name.
                                parameterTypeName = nameof(userDTO);
                                break;
                        }

                        // Stored in the same results list, so the caller sees this error alongside
                        // any from the first switch.
                        validationResults.ValidationResults.Add(new DTOValidationResult(DTOValidationResult.Categories.General, DTOValidationResult.Severities.Error, ApplicationResourceManager.ResourceString.InvalidContainingObjectType, parameterTypeName));
                    }
                    break;
            }

            // The caller gets every error collected across both switches, in the order they were
            // added.
            return validationResults;
        }

        #endregion
    }
}
