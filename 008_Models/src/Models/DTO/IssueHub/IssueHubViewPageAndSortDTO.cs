/*
 * Paging and sorting for issue hub views, without any filter criteria.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.IssueHub
{
    [SwaggerSchema(Description = "__PageAndSort")]
    public class IssueHubViewPageAndSortDTO : PagedFilterBaseDTO<IssueHubViewSortOptionsDTO>
    {
    }
}
