/*
 * Multi-select UDF value sent when creating an issue: one required UdfId and a nullable collection
 * of integer values.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

public class CreateMultiSelectIssueDataDTO
{
    [SwaggerSchema(Nullable = false)]
    public int UdfId { get; set; }
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<int> Values { get; set; }
}
