/*
 * Hyperlink UDF value sent when creating an issue: UdfId is required, and Value is a string that
 * may be null.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

public class CreateHyperlinkUdfIssueDataDTO
{
    [SwaggerSchema(Nullable = false)]
    public int UdfId { get; set; }
    [SwaggerSchema(Nullable = true)]
    public string Value { get; set; }
}
