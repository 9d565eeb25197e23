/*
 * Request model for labor time, given as separate hours and minutes with an optional contract id.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

[SwaggerSchema("__Create_Model")]
public class LaborTimeDTO
{
    [SwaggerSchema(Nullable = false)]
    public int Hours {get;set;}
    [SwaggerSchema(Nullable = false)]
    public int Minutes {get;set;}
    [SwaggerSchema(Nullable = true)] 
    public int? ContractId {get;set;} 
}
