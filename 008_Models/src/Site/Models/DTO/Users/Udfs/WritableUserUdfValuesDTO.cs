/*
 * UDF values sent in create and update requests; its own schema marks nothing as required.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users.Udfs
{

    [SwaggerSchema("__Udf_Value")]
    public class WritableUserUdfValuesDTO : UserUdfValuesDTO
    {
    }
}
