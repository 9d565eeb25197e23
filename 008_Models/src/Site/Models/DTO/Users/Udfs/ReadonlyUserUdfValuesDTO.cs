/*
 * UDF values in read responses: the same lists as the base, but the schema requires all three.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users.Udfs
{

    [SwaggerSchema("__Udf_Value", Required =
    [
        nameof(TextFields),
        nameof(DateFields),
        nameof(ListFields),
    ])]
    public class ReadonlyUserUdfValuesDTO : UserUdfValuesDTO
    {
    }
}
