/*
 * Request body for creating a subtype under the parent given by ParentIid, with a name capped at
 * 50 characters and an optional display order.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Subtypes
{
    [SwaggerSchema("__Create_Model", Required = ["Name"])]
    public class CreateSubtypeDTO
    {
        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string Name { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int ParentIid { get; set; }

        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; }
    }
}
