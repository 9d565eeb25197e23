using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

/// <summary>
/// Represents the configuration of the issue form fields
/// for a given issue type.
/// </summary>
[SwaggerSchema(Description = "__Readonly_Model",
    Required = new[]
        {"RequiredStandardFields", "AllowedStandardFields", "RequiredUdfIds", "AllowedUdfIds", "UdfFields"})]
public class IssueFormInfoDTO
{
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public IEnumerable<string> RequiredStandardFields { get; set; } = new List<string>();

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public IEnumerable<string> AllowedStandardFields { get; set; } = new List<string>();

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public IEnumerable<int> RequiredUdfIds { get; set; } = new List<int>();

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public IEnumerable<int> AllowedUdfIds { get; set; } = new List<int>();

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public IEnumerable<UdfFieldInfoDTO> UdfFields { get; set; } = new List<UdfFieldInfoDTO>();
}

/// <summary>
/// Represents the configuration of a single user defined field
/// as it applies to a specific issue form.
/// </summary>
[SwaggerSchema(Description = "__Readonly_Model",
    Required = new[] {"UdfId", "Name", "Required", "FieldType"})]
public class UdfFieldInfoDTO
{
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int UdfId { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string Name { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public bool Required { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string FieldType { get; set; }
}
