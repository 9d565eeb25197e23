/*
 * Decimal UDF value sent when creating an issue: UdfId is required, and Value is a double that may
 * be null.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

public class CreateDecimalUdfIssueDataDTO
{
    [SwaggerSchema(Nullable = false)]
    public int UdfId { get; set; }
    [SwaggerSchema(Nullable = true)]
    public double? Value { get; set; }
}
