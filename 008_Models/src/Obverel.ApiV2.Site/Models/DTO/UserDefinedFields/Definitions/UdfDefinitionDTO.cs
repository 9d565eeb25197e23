/*
 * Base definition shared by the text and list definitions. It holds only the internal Iid and the
 * name, and the schema marks both as required.
 */
using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;
using Obverel.ApiV2.Site.Models.Interfaces;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions
{
    [SwaggerSchema(Required = ["Iid", "Name"])]
    public class UdfDefinitionDTO
    {
        [SwaggerSchema("__IID", Nullable = false)]
        public int Iid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public string Name { get; set; }
    }
}
