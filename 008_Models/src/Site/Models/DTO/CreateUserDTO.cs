/*
 * Request body for creating a user: the shared user fields plus an optional user ID and writable
 * UDF values.
 */
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users;

/// <summary>
/// The Required list marks these properties in the generated schema; Id and Udfs are not in it.
/// </summary>
[SwaggerSchema("__Create_Model", Required =
[
    nameof(FirstName),
    nameof(LastName),
    nameof(DisplayName),
    nameof(PrimaryOrganizationIid),
    nameof(RedirectAfterIssueSubmit),
    nameof(HomePage),
    nameof(TimeZone)
])]
public class CreateUserDTO : BaseUserDTO, IAddress
{

    /// <summary>
    /// Gets the unique identifier associated with this record.
    /// </summary>
    [MaxLength(50)]
    [SwaggerSchema("User ID", Nullable = false)]
    public string? Id { get; set; }

    /// <summary>
    /// Defaults to three empty lists, so a request without Udfs gets empty collections instead of a
    /// null object.
    /// </summary>
    [SwaggerSchema(Nullable = false)]
    public WritableUserUdfValuesDTO Udfs { get; set; } = new()
    {
        ListFields = [],
        DateFields = [],
        TextFields = []
    };



}
