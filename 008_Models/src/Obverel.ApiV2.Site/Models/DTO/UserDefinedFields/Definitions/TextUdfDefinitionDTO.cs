/*
 * Definition type that has only the base Iid and Name and adds no members.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions
{
    [SwaggerSchema(Required = ["Iid", "Name"])]
    public class TextUdfDefinitionDTO : UdfDefinitionDTO
    {
        
    }
}
