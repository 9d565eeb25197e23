/*
 * Or is 0 and And is 1, so an unset field of this type holds Or.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters
{
    [SwaggerSchema("Determines how the criteria in this filter and nested filters will be combined.", Nullable = false)]
    public enum LogicalOperatorDTO
    {
        Or,
        And
    }
}
