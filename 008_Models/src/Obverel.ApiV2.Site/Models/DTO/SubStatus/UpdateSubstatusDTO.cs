/*
 * Request body for updating a substatus: a required name of at most 50 characters and an optional
 * display order.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.SubStatus
{
    [SwaggerSchema("__Update_Model", Required = ["Name"])]
    public class UpdateSubstatusDTO
    {
        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string Name { get; set; }

        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; }
    }
}
