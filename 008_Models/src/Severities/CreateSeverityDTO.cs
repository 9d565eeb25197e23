/*
 * Carries what a caller sends to create a severity. Name (up to 50 characters) and Description (up
 * to 256) are both required, and a display order is optional.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Severities
{

    [SwaggerSchema("__Create_Model", Required = ["Name", "Description"])]
    public class CreateSeverityDTO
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
