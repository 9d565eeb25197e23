/*
 * Date user-defined field definition that adds nothing to its base; its schema requires Iid and
 * Name.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions
{
    [SwaggerSchema(Required =
    [
        nameof(Iid),
        nameof(Name)
    ])]
    public class DateUdfDefinitionDTO : UdfDefinitionDTO
    {
    }
}
