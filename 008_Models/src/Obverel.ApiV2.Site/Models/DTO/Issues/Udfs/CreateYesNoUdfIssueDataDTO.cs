/*
 * Yes/no UDF value sent when creating an issue: UdfId is required, and the boolean Value may be
 * null.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

public class CreateYesNoUdfIssueDataDTO
{
    [SwaggerSchema(Nullable = false)]
    public int UdfId { get; set; }
    [SwaggerSchema(Nullable = true)]
    public bool? Value { get; set; }
}
