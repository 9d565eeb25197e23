using System;
using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.IssueTypes;

/// <summary>
/// Represents the model to update an existing issue type.
/// </summary>
[SwaggerSchema("__Update_Model", Required = [nameof(Name)])]
public class UpdateIssueTypeDTO 
{
    /// <summary>
    /// The unique ID/key of the issue type.
    /// </summary>
    [SwaggerSchema("__IID", Nullable = false, ReadOnly = true)]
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
    /// Indicates if the record is active.
    /// </summary>
    /// <remarks> Defaults to 'True'. </remarks>
    [SwaggerSchema("Defaults to 'True'.", Nullable = true)]
    public bool? IsActive { get; set; } = true;
}
