/*
 * Describes which user-defined fields organizations have, grouped into list, text and date
 * definitions.
 */
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs
{
    [SwaggerSchema("__Udf_Definition", Required = [nameof(ListFields), nameof(TextFields), nameof(DateFields)])]
    public class OrganizationUdfDefinitionsDTO
    {
        /// <summary>
        /// Each list carries the required modifier, so an object initializer must supply all three;
        /// an empty list satisfies it.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public required List<ListUdfDefinitionDTO> ListFields { get; set; }

        [SwaggerSchema(Nullable = false)]
        public required List<TextUdfDefinitionDTO> TextFields { get; set; }

        [SwaggerSchema(Nullable = false)]
        public required List<DateUdfDefinitionDTO> DateFields { get; set; }
    }
}
