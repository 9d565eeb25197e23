namespace Obverel.ApiV2.Site.Models.DTO.Departments;

using global::System;
using global::System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Readonly_Model", Required = [nameof(Iid), nameof(Id), nameof(Name), nameof(IsActive), nameof(IsInternal), nameof(CreatedByUserIid), nameof(CreatedDate), nameof(ModifiedByUserIid), nameof(ModifiedDate)])]
public class DepartmentDTO : IModifiedAudit, ICreatedAudit {
    /// <summary>
    /// Gets or sets the IID of this department.
    /// </summary>
    /// <value>The IID of this department.</value>
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid { get; set; }

    /// <summary>
    /// Gets or sets the ID of this department.
    /// </summary>
    /// <value>The ID of this department.</value>
    [SwaggerSchema(Nullable = false)]
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the name of this department.
    /// </summary>
    /// <value>The name.</value>
    [SwaggerSchema(Nullable = false)]
    [MaxLength(50)]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this department is an Internal Issues department.
    /// </summary>
    /// <value><c>true</c> if this department is an Internal Issues department; otherwise, <c>false</c>.</value>
    [SwaggerSchema("Represents 'Internal Issues'.", Nullable = false)]
    public bool IsInternal { get; set; }

    /// <summary>
    /// Gets or sets the id of the user who created this department.
    /// </summary>
    /// <value>The id of the user who created this department.</value>
    [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
    public int? CreatedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the date this department was created.
    /// </summary>
    /// <value>The date this department was created.</value>
    [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = false)]
    public DateTimeOffset? CreatedDate { get; set; }

    /// <summary>
    /// Gets or sets the id of the user who last modified this department.
    /// </summary>
    /// <value>The id of the user who last modified this department.</value>
    [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
    public int? ModifiedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the date this department was last modified.
    /// </summary>
    /// <value>The date this department was last modified.</value>
    [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? ModifiedDate { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this department is active.
    /// </summary>
    /// <value><c>true</c> if this department is active; otherwise, <c>false</c>.</value>
    [SwaggerSchema(Nullable = false, Description = "Defaults to `true`.")]
    public bool IsActive { get; set; } = true;
}
