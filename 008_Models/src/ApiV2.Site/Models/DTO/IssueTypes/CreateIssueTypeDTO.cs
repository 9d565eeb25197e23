using System;
using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.IssueTypes;

/// <summary>
/// This schema defines the properties that represent the model to create a new issue type.
/// </summary>
[SwaggerSchema("__Create_Model", Required = [nameof(Name)])]
public class CreateIssueTypeDTO 
{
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
