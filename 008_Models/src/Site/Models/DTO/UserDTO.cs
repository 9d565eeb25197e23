/*
 * Read-only user returned by the API: the shared user fields plus the numeric and string IDs,
 * authentication details, login tracking, audit stamps, a service-user flag and read-only UDF
 * values. Its schema marks the four audit properties read-only and lists nearly every property as
 * required.
 */
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users
{

    /// <summary>
    /// Lists every property except IsServiceUser and ListFormat. Nullable ones such as LastLogin
    /// are still listed, so their keys are required even when the value is null.
    /// </summary>
    [SwaggerSchema("__Readonly_Model", Required =
    [
        nameof(AuthenticationType),
        nameof(LoginAttempts),
        nameof(AuthenticationSource),
        nameof(AuthenticationUserId),
        nameof(Iid),
        nameof(Id),
        nameof(IsAgent),
        nameof(FirstName),
        nameof(LastName),
        nameof(DisplayName),
        nameof(IsActive),
        nameof(CanLogin),
        nameof(IsSysAdmin),
        nameof(PhoneNumber),
        nameof(Email),
        nameof(Sms),
        nameof(PrimaryOrganizationIid),
        nameof(TimeZone),
        nameof(ShouldHonorDaylightSavingsTime),
        nameof(AddressLineOne),
        nameof(AddressLineTwo),
        nameof(City),
        nameof(State),
        nameof(PostalCode),
        nameof(Country),
        nameof(Udfs),
        nameof(IssueHubViewIid),
        nameof(RedirectAfterIssueSubmit),
        nameof(HomePage),
        nameof(LocationIid),
        nameof(DepartmentIid),
        nameof(LastLogin),
        nameof(CreatedDate),
        nameof(CreatedByUserIid),
        nameof(ModifiedByUserIid),
        nameof(ModifiedDate)
    ])]

    public class UserDTO : BaseUserDTO, IModifiedAudit, ICreatedAudit
    {
        /// <summary>
        /// Gets the unique identifier associated with the current data object.
        /// </summary>
        [SwaggerSchema("__IID", Nullable = false)]
        public int Iid { get; set; }

        /// <summary>
        /// Non-nullable here, unlike the optional Id accepted on creation; null! only quiets the
        /// compiler, so the value stays null until it is assigned.
        /// </summary>
        [MaxLength(50)]
        [SwaggerSchema("User ID", Nullable = false)]
        public string Id { get; set; } = null!;

        [SwaggerSchema(Nullable = false)]
        public UserAuthenticationType AuthenticationType { get; set; }

        [SwaggerSchema(Nullable = true)]
        public DateTimeOffset? LastLogin { get; set; }

        /// <summary>
        /// A plain int, so a user with no failed attempts reports 0; the update body takes this
        /// value as a nullable int.
        /// </summary>
        [SwaggerSchema(Nullable = false, Description = "Number of times this user has unsuccessfully tried to login since their last successful login.")]
        public int LoginAttempts { get; set; }

        /// <summary>
        /// Like AuthenticationUserId below, this has no real default: null! leaves it null until it
        /// is assigned.
        /// </summary>
        [SwaggerSchema(Nullable = false, Description = "Source of third party authentication for the user.")]
        public string AuthenticationSource { get; set; } = null!;

        [SwaggerSchema(Nullable = false, Description = "User ID used for authenticating the user with a third party.")]
        public string AuthenticationUserId { get; set; } = null!;

        /// <summary>
        /// The user that created the record
        /// </summary>
        [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
        public int? CreatedByUserIid { get; set; }

        /// <summary>
        /// The date and time that the record was created
        /// </summary>
        [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = false)]
        public DateTimeOffset? CreatedDate { get; set; }

        /// <summary>
        /// Both modified-audit values are nullable, so either can be null in a response.
        /// </summary>
        [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
        public int? ModifiedByUserIid { get; set; }

        [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? ModifiedDate { get; set; }

        /// <summary>
        /// Left out of the Required list above, unlike the other properties declared in this class.
        /// </summary>
        [SwaggerSchema(
            Description = "Service Users are used for Obverel Internal processes.  For instance Identity Management or Incoming Email.  Service Users are not returned on List endpoints such as `GET /Users` or `POST Users/Search`.",
            Nullable = false)]
        public bool IsServiceUser { get; set; }

        /// <summary>
        /// Starts with three empty lists, matching the read-only UDF schema that requires all
        /// three, so a user without UDF values still returns empty collections.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public ReadonlyUserUdfValuesDTO Udfs { get; set; } = new ReadonlyUserUdfValuesDTO()
        {
            ListFields = [],
            DateFields = [],
            TextFields = []
        };


    }
}
