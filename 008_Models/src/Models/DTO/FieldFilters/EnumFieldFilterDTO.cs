using System;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters
{
    /// <summary>
    /// What type of matching to perform for the field filter
    /// </summary>
    /// <summary>
    ///
    /// | Type | Requirements | Behavior |
    /// |---|---|---| 
    /// | MatchAny | `values` contains at least one item | Returns objects where the field matches one of the items in `values` | 
    /// </summary>
    [SwaggerSchema(Description = "\r\n\r\n\r\n\r\n" +
        "| Type | Requirements | Behavior |\r\n" +
        "|---|---|---|\r\n" +
        "| MatchAny | `values` contains at least one item | Returns objects where the field matches one of the items in `values` |\r\n")]
    public enum EnumMatchTypeDTO
    {
        // returns objects where the value matches one of the items in `values`
        MatchAny,
    }
}
