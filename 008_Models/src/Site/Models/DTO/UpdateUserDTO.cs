/*
 * Request body for updating a user: the shared fields plus writable UDF values and an optional
 * login-attempt count, with no user ID of its own.
 */
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users
{
    [SwaggerSchema("__Update_Model", Required =
    [
        nameof(FirstName),
        nameof(LastName),
        nameof(DisplayName),
        nameof(PrimaryOrganizationIid),
        nameof(RedirectAfterIssueSubmit),
        nameof(HomePage),
        nameof(TimeZone)
    ])]
    public class UpdateUserDTO : BaseUserDTO
    {

        /// <summary>
        /// Has the same empty-list default as on creation, so a missing Udfs property leaves empty
        /// collections rather than null.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public WritableUserUdfValuesDTO Udfs { get; set; } = new()
        {
            ListFields = [],
            DateFields = [],
            TextFields = new List<TextUdfValueDTO>()
        };

        /// <summary>
        /// Nullable, so an omitted value stays null and can be told apart from an explicit 0.
        /// </summary>
        [SwaggerSchema(Nullable = true)]
        public int? LoginAttempts { get; set; }


    }
}
