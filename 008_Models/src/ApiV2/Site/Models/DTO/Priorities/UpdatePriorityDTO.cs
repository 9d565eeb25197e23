/*
 * Writable priority fields sent on update; PriorityDTO extends this class for reads.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Priorities
{
    [SwaggerSchema("__Update_Model", Required = [nameof(Name)])]
    public class UpdatePriorityDTO
    {
        /// <summary>
        /// Name is required and capped at 50 characters, while the other fields here may be null.
        /// </summary>
        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public required string Name { get; set; }

        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; }

        [MaxLength(256)]
        [SwaggerSchema(Nullable = true)]
        public string? Message { get; set; }

        [MaxLength(50)]
        [SwaggerSchema("__color", Nullable = true)]
        public string? Color { get; set; }
    }
}
