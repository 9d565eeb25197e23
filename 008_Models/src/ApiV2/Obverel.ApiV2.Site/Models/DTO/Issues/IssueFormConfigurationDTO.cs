using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

/// <summary>
/// Represents the configuration of a single issue form, relating the issue
/// type and the form it contains, as well as information about the valid.
/// fields on the form.
/// </summary>
[SwaggerSchema(Description = "__Readonly_Model",
    Required = new[] {"IssueTypeIid", "IssueTypeName", "FormInfo"})]
public class IssueFormConfigurationDTO
{
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public int IssueTypeIid { get; set; }

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public string IssueTypeName { get; set; } = string.Empty;

    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public IssueFormInfoDTO FormInfo { get; set; } = new IssueFormInfoDTO();
}
