namespace Obverel.ApiV2.Site.Models.DTO.Departments;
using global::System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__Update_Model", Required = [nameof(Name)])]
public class UpdateDepartmentDTO : CreateDepartmentDTO {
    /// <summary>
    /// Gets or sets a value indicating whether this department is active.
    /// </summary>
    /// <value><c>true</c> if this department is active; otherwise, <c>false</c>.</value>
    [SwaggerSchema("Defaults to `true`.", Nullable = false)]
    public bool IsActive { get; set; } = true;
}
