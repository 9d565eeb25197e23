using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters
{
    /// <summary>
    /// The type of matching to perform for the field filter
    /// Note: all searches are case insensitive
    /// </summary>
    /// <summary>
    ///
    /// | Type | Requirements | Behavior |
    /// |---|---|---| 
    /// | MatchAny | `values` contains at least one item | Returns objects where the field matches one of the items in `values` (case insensitive) | 
    /// | Contains | `values` contains exactly one item | Returns objects where the field contains the item in `values` (case insensitive) |
    [SwaggerSchema(Description = "\r\n\r\n\r\n\r\n" +
        "| Type | Requirements | Behavior |\r\n" +
        "|---|---|---|\r\n" +
        "| MatchAny | `values` contains at least one item | Returns objects where the field matches one of the items in `values` (case insensitive) |\r\n" +
        "| Contains | `values` contains exactly one item | Returns objects where the field contains the item in `values` (case insensitive) |\r\n")]
    public enum StringMatchTypeDTO
    {
        // returns objects where the field contains the item in `values` (case insensitive)
        Contains,

        // returns objects where the value matches one of the items in `values` (case insensitive)
        MatchAny
    }
}
