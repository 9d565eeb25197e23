/*
 * Inherits every create field unchanged, so an update requires the same name and allows the same
 * optional fields.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevels
{

    [SwaggerSchema("__Update_Model", Required = ["Name"])]
    public class UpdateServiceLevelDTO : CreateServiceLevelDTO
    {

    }
}
