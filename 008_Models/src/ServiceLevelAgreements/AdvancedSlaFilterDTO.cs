/*
 * Adds no members. It exposes the inherited SLA paging and sorting under an advanced-filter schema
 * name.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevelAgreements
{

    [SwaggerSchema("__AdvancedFilter")]
    public class AdvancedSlaFilterDTO : SlaPageAndSortDTO
    {

    }
}
