/*
 * Declares the same three fields and limits as the create model instead of inheriting them, so a
 * change to one class does not carry over to the other.
 */
using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Severities
{

    [SwaggerSchema("__Update_Model", Required = ["Name", "Description"])]
    public class UpdateSeverityDTO
    {

        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]
        public string Name { get; set; }

        [SwaggerSchema(Nullable = false)]
        [MaxLength(256)]
        public string Description { get; set; }

        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; } = null;
    }
}
