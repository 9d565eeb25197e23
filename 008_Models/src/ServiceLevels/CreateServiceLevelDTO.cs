/*
 * Carries what a caller sends to create a service level: a required name of up to 100 characters,
 * plus an optional comment of up to 256 characters and an optional display order.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevels
{

    [SwaggerSchema("__Create_Model", Required = ["Name"])]
    public class CreateServiceLevelDTO
    {

        [SwaggerSchema(Nullable = false)]
        [MaxLength(100)]
        public string Name { get; set; }

        [SwaggerSchema(Nullable = true)]
        [MaxLength(256)]
        public string? Comment { get; set; } = null;

        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; } = null;
    }
}
