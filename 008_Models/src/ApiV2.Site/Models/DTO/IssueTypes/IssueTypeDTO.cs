using System;
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.IssueTypes;

/// <summary>
/// This schema defines the properties that represent the issue type model, used for adding, updating and retrieving the issue type.
/// </summary>
[SwaggerSchema(Required = [nameof(Iid), nameof(Id), nameof(Name), nameof(DisplayOrder), nameof(IssueFormIid),
                            nameof(Tooltip), nameof(TooltipIsAgentOnly), nameof(IsActive),
                            nameof(CreatedByUserIid), nameof(CreatedDate), nameof(ModifiedByUserIid), nameof(ModifiedDate)], Description = "__Readonly_Model")]
public class IssueTypeDTO : IModifiedAudit, ICreatedAudit
{
    /// <summary>
    /// The unique ID/key of the issue type.
    /// </summary>
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid { get; set; }

    /// <summary>
    /// The user-assigned ID of the issue type.
    /// </summary>
    [SwaggerSchema(Nullable = false)]
    public int Id { get; set; }

    /// <summary>
    /// The name of the issue type.
    /// </summary>
    [SwaggerSchema(Nullable = false)]
    [MaxLength(50)]
    public string Name { get; set; }

    /// <summary>
    /// The display order of the issue type.
    /// </summary>
    [SwaggerSchema(Nullable = true)]
    public double? DisplayOrder { get; set; }

    /// <summary>
    /// IID for the issue type form.
    /// </summary>
    [SwaggerSchema(Nullable = true)]
    public int? IssueFormIid { get; set; }

    /// <summary>
    /// A flag indicating if the tooltip is applicable to agents only.
    /// </summary>
    /// <remarks> Defaults to 'False'. </remarks>
    [SwaggerSchema("Defaults to 'False'.", Nullable = false)]
    public bool TooltipIsAgentOnly { get; set; }

    /// <summary>
    /// The tooltip/help text.
    /// </summary>
    [SwaggerSchema(Nullable = true)]
    public string? Tooltip { get; set; }

    /// <summary>
    /// IID of the user who created the record.
    /// </summary>
    [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
    public int? CreatedByUserIid { get; set; }

    /// <summary>
    /// The date and time the record was created.
    /// </summary>
    [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? CreatedDate { get; set; }

    /// <summary>
    /// IID of the user who modified the record.
    /// </summary>
    [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
    public int? ModifiedByUserIid { get; set; }

    /// <summary>
    /// The date and time the record was modified.
    /// </summary>
    [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? ModifiedDate { get; set; }

    /// <summary>
    /// Indicates if the record is active.
    /// </summary>
    /// <remarks> Defaults to 'True'. </remarks>
    [SwaggerSchema("Defaults to 'True'.", Nullable = false)]
    public bool? IsActive { get; set; } = true;
}
