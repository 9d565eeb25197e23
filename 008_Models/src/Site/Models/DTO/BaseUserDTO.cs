/*
 * Holds the user fields shared by the create, update and read-only user DTOs. DataAnnotations
 * limits let model validation check the values, and Swashbuckle annotations shape the generated
 * OpenAPI schema. The class is abstract, so a request or response always uses one of its
 * subclasses, which add their own identifiers, UDF values and required-field lists.
 */
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users
{
    public abstract class BaseUserDTO
    {

        [SwaggerSchema(Nullable = false)]
        public bool IsAgent { get; set; }

        /// <summary>
        /// MaxLength counts characters, so a 51-character FirstName fails validation. The null!
        /// initializer lets the compiler accept a non-nullable property that stays null until it is
        /// assigned.
        /// </summary>
        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string FirstName { get; set; } = null!;

        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string LastName { get; set; } = null!;

        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string DisplayName { get; set; } = null!;

        /// <summary>
        /// Starts as true, so a body that omits IsActive binds as active; an explicit false
        /// overrides it.
        /// </summary>
        [SwaggerSchema(Nullable = false, Description = $"Defaults to `true`.")]
        public bool IsActive { get; set; } = true;

        [SwaggerSchema(Nullable = false)]
        public bool CanLogin { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool IsSysAdmin { get; set; }

        /// <summary>
        /// Phone and EmailAddress, like MaxLength, let a null value pass and check the format only
        /// when text is present.
        /// </summary>
        [MaxLength(50)]
        [Phone]
        [SwaggerSchema(Nullable = false)]
        public string? PhoneNumber { get; set; }

        [MaxLength(100)]
        [EmailAddress]
        [SwaggerSchema(Nullable = false)]
        public string? Email { get; set; }

        [MaxLength(100)]
        [SwaggerSchema(Nullable = false)]
        public string? Sms { get; set; }

        /// <summary>
        /// A plain int, so a body that omits it binds to 0 rather than null.
        /// </summary>
        [SwaggerSchema(Nullable = false, Description = "IID of the organization designated as this user's primary organization.")]
        public int PrimaryOrganizationIid { get; set; }

        [SwaggerSchema(Nullable = true, Description = "IID of the location designated as this user's location.")]
        public int? LocationIid { get; set; }

        [SwaggerSchema(Nullable = true, Description = "IID of the department designated as this user's department.")]
        public int? DepartmentIid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public TimeZonesDTO TimeZone { get; set; }

        [SwaggerSchema(Nullable = false)]
        public bool ShouldHonorDaylightSavingsTime { get; set; }

        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string? AddressLineOne { get; set; }

        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string? AddressLineTwo { get; set; }

        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string? City { get; set; }

        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string? State { get; set; }

        [MaxLength(20)]
        [SwaggerSchema(Nullable = false, Description = $"Zip or Postal Code.")]

        public string? PostalCode { get; set; }

        [MaxLength(20)]
        [SwaggerSchema(Nullable = false)]
        public string? Country { get; set; }

        [SwaggerSchema(Nullable = true, Description = "IID of the issue hub view designated as this user's default view.")]
        public Guid? IssueHubViewIid { get; set; }

        /// <summary>
        /// EnumDataType rejects a number that is not a defined member of the enum, such as an
        /// out-of-range integer, which plain enum binding would accept.
        /// </summary>
        [EnumDataType(typeof(RedirectAfterIssueSubmitDTO))]
        [SwaggerSchema(Nullable = false)]
        public RedirectAfterIssueSubmitDTO RedirectAfterIssueSubmit { get; set; }

        [EnumDataType(typeof(HomePageDTO))]
        [SwaggerSchema(Nullable = false)]
        public HomePageDTO HomePage { get; set; }

        [SwaggerSchema(Nullable = true)]
        public string? ListFormat { get; set; }
    }
}
