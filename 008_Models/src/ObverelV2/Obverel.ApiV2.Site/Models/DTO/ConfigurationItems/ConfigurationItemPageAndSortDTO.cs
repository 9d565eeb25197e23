using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.ConfigurationItems
{
    #region PagedSortFilter
    /// <summary>
    /// Contains data transfer details related to paging and sorting.
    /// </summary>
    [SwaggerSchema(Description = "__PageAndSort")]
    public class ConfigurationItemPageAndSortDTO : PagedFilterBaseDTO<ConfigurationItemSortOptionsDTO>
    {
    }
    #endregion PagedSortFilter
}
