namespace Obverel.ApiV2.Site.Models.DTO.Groups;
using global::System.Collections.Generic;
using global::System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

public class BaseGroupDTO {
    /// <summary>
    /// Gets or sets the name of this group. Required.
    /// </summary>
    /// <value>The name, maximum of 50 characters.</value>
    [SwaggerSchema(Nullable = false)]
    [MaxLength(50)]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the IID of the organization designated as this group's primary organization. Required.
    /// </summary>
    /// <value>The primary organization iid.</value>
    [SwaggerSchema("IID of the organization designated as this group's primary organization.", Nullable = false)]
    public int PrimaryOrganizationIid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this group is an agent only group. Required.
    /// </summary>
    /// <value><c>true</c> if this group is an agent only group; otherwise, <c>false</c>.</value>
    [SwaggerSchema(Nullable = false)]
    public bool IsAgentOnly { get; set; }

    /// <summary>
    /// Gets or sets the phone number for this group.
    /// </summary>
    /// <value>The phone number, maximum of 50 characters.</value>
    [SwaggerSchema(Nullable = false)]
    [Phone]
    [MaxLength(50)]
    public string PhoneNumber { get; set; }
    /// <summary>
    /// Gets or sets the email for this group.
    /// </summary>
    /// <value>The email, maximum of 100 characters.</value>
    [SwaggerSchema(Nullable = false)]
    [EmailAddress]
    [MaxLength(100)]
    public string Email { get; set; }
    /// <summary>
    /// Gets or sets the SMS for this group.
    /// </summary>
    /// <value>The SMS, maximum of 100 characters.</value>
    [SwaggerSchema(Nullable = false)]
    [EmailAddress]
    [MaxLength(100)]
    public string Sms { get; set; }

    /// <summary>
    /// Gets or sets the IID of the department designated as this group's department.
    /// </summary>
    /// <value>The department iid.</value>
    [SwaggerSchema("IID of the department designated as this group's department.", Nullable = true)]
    public int? DepartmentIid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this group is a roundrobin group. Required.
    /// </summary>
    /// <value><c>true</c> if this group is a roundrobin group; otherwise, <c>false</c>.</value>
    [SwaggerSchema(Nullable = false)]
    public bool IsRoundRobin { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this group is active.
    /// </summary>
    /// <value><c>true</c> if this group is active; otherwise, <c>false</c>.</value>
    [SwaggerSchema("Defaults to `true`.", Nullable = false)]
    public bool IsActive { get; set; } = true;

    /// <summary>
    /// Gets or sets the permissions of this group.
    /// </summary>
    /// <value>The permissions of this group.</value>
    [SwaggerSchema(Nullable = false)]
    public IEnumerable<PermissionsDTO> Permissions { get; set; } = [];
}
