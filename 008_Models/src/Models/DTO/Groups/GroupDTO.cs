namespace Obverel.ApiV2.Site.Models.DTO.Groups;
using global::System;
using global::System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__Readonly_Model", Required = new[] { nameof(Iid), nameof(Id), nameof(Name), nameof(IsActive), nameof(PrimaryOrganizationIid), nameof(IsAgentOnly), nameof(IsRoundRobin), nameof(Email), nameof(PhoneNumber), nameof(Sms), nameof(DepartmentIid), nameof(ModifiedByUserIid), nameof(ModifiedDate), nameof(Permissions), nameof(CreatedByUserIid), nameof(CreatedDate) })]
public class GroupDTO : BaseGroupDTO, IModifiedAudit, ICreatedAudit {
    /// <summary>
    /// Gets or sets the IID.
    /// </summary>
    /// <value>The IID.</value>
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid { get; set; }

    /// <summary>
    /// Gets or sets the ID.
    /// </summary>
    /// <value>The ID.</value>
    [SwaggerSchema(Nullable = false)]
    [MaxLength(50)]
    public string Id { get; set; }


    /// <summary>
    /// Gets or sets the id of the user who created this group.
    /// </summary>
    /// <value>The id of the user who created this group.</value>
    [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
    public int? CreatedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the id of the user who last modified this group.
    /// </summary>
    /// <value>The id of the user who last modified this group.</value>
    [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
    public int? ModifiedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the date this group was created.
    /// </summary>
    /// <value>The date this group was created.</value>
    [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = false)]
    public DateTimeOffset? CreatedDate { get; set; }

    /// <summary>
    /// Gets or sets the date this group was last modified.
    /// </summary>
    /// <value>The date this group was last modified.</value>
    [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? ModifiedDate { get; set; }
}
