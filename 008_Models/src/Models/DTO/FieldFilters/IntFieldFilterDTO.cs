using System.ComponentModel.DataAnnotations;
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
    /// | RangeInclusive | `values` contains exactly 2 items | Returns objects where the field value falls between the two specified values (inclusive) | 
    /// | LessThan | `values` contains exactly 1 item | Returns objects where the field value is less than the specified value | 
    /// | GreaterThan | `values` contains exactly 1 item | Returns objects where the field value is greater than the specified value | 
    /// | LessThanOrEqual | `values` contains exactly 1 item | Returns objects where the field value is less than or equal to the specified value | 
    /// | GreaterThanOrEqual | `values` contains exactly 1 item | Returns objects where the field value is greater than or equal to the specified value | 
    [SwaggerSchema(Description = "\r\n\r\n\r\n\r\n" +
        "| Type | Requirements | Behavior |\r\n" +
        "|---|---|---|\r\n" +
        "| MatchAny | `values` contains at least one item | Returns objects where the field matches one of the items in `values` |\r\n" +
        "| RangeInclusive | `values` contains exactly 2 items | Returns objects where the field value falls between the two specified values (inclusive) |\r\n" +
        "| LessThan | `values` contains exactly 1 item | Returns objects where the field value is less than the specified value |\r\n" +
        "| GreaterThan | `values` contains exactly 1 item | Returns objects where the field value is greater than the specified value |\r\n" +
        "| LessThanOrEqual | `values` contains exactly 1 item | Returns objects where the field value is less than or equal to the specified value |\r\n" +
        "| GreaterThanOrEqual | `values` contains exactly 1 item | Returns objects where the field value is greater than or equal to the specified value |\r\n")]
    public enum IntMatchTypeDTO
    {
        // returns objects where the value matches one of the items in `values`
        MatchAny,

        // returns objects where the field value falls between the two specified values (inclusive)
        RangeInclusive,

        // returns objects where the field value is less than the specified value
        LessThan,

        // returns objects where the field value is greater than the specified value
        GreaterThan,

        // returns objects where the field value is less than or equal to the specified value
        LessThanOrEqual,

        // returns objects where the field value is greater than or equal to the specified value
        GreaterThanOrEqual
    }
}
