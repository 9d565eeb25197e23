/*
 * Request body for updating a subtype, carrying the editable fields of SubtypeDTO without
 * identifiers or audit data.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Subtypes
{
    [SwaggerSchema("__Update_Model", Required = ["Name"])]
    public class UpdateSubtypeDTO
    {
        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string Name { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int ParentIid { get; set; }

        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; }

        [MaxLength(256)]
        [SwaggerSchema(Nullable = true)]
        public string? Tooltip { get; set; }

        [SwaggerSchema("Defaults to `false`.", Nullable = false)]
        public bool TooltipIsAgentOnly { get; set; }

        /// <summary>
        /// Unlike in SubtypeDTO, IsActive is nullable here. An omitted value stays true, while an
        /// explicit null in the body sets it to null.
        /// </summary>
        [SwaggerSchema("Defaults to `true`.", Nullable = true)]
        public bool? IsActive { get; set; } = true;
    }
}
