/*
 * Groups a user's list, text and date UDF definitions, and the schema requires all three.
 */
using System.Collections.Generic;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users.Udfs
{
    [SwaggerSchema("__Udf_Definition", Required =
    [
        nameof(ListFields),
        nameof(TextFields),
        nameof(DateFields),
    ])]
    public class UserUdfDefinitionsDTO
    {
        /// <summary>
        /// None of the three lists has an initializer, so each is null until it is assigned.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public List<ListUdfDefinitionDTO> ListFields { get; set; }

        [SwaggerSchema(Nullable = false)]
        public List<TextUdfDefinitionDTO> TextFields { get; set; }

        [SwaggerSchema(Nullable = false)]
        public List<DateUdfDefinitionDTO> DateFields { get; set; }
    }
}
