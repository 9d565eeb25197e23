namespace Obverel.ApiV2.Site.Models.DTO.Departments;
using global::System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__Create_Model", Required = [nameof(Name)])]
public class CreateDepartmentDTO {
    /// <summary>
    /// Gets or sets the name of this department. Required.
    /// </summary>
    /// <value>The name valued from the database.</value>
    [SwaggerSchema(Nullable = false)]
    [MaxLength(50)]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this department is an Internal Issues department.
    /// </summary>
    /// <value><c>true</c> if this department is an Internal Issues department; otherwise, <c>false</c>.</value>
    [SwaggerSchema(Nullable = true)]
    public bool IsInternal { get; set; }
}
