/*
 * Request body for creating a solution: a name of at most 50 characters, a description of at most
 * 2000 characters, and an optional display order.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Solutions
{
    [SwaggerSchema("__Create_Model", Required = ["Name", "Description"])]
    public class CreateSolutionDTO
    {
        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string Name { get; set; }

        [MaxLength(2000)]
        [SwaggerSchema(Nullable = false)]
        public string Description { get; set; }

        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; }
    }
}
