namespace Obverel.ApiV2.Site.Models.DTO.Groups;

using global::System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__Create_Model", Required = [nameof(Name), nameof(PrimaryOrganizationIid)])]
public class CreateGroupDTO : BaseGroupDTO {
    /// <summary>
    /// Gets or sets the ID of this group.
    /// </summary>
    /// <value>The group ID.</value>
    [SwaggerSchema("Group ID", Nullable = false)]
    [MaxLength(50)]
    public string Id { get; set; }
}
