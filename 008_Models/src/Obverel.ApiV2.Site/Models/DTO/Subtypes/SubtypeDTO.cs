/*
 * Read model for a subtype, carrying identifiers, a parent link, display fields, tooltip settings,
 * an active flag and audit fields. The audit properties are marked read-only in the schema.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Subtypes
{
    [SwaggerSchema(Description = "__Readonly_Model", Required = ["Iid", "Id", "ParentIid", "Name", "DisplayOrder", "CreatedByUserIid", "CreatedDate", 
        "ModifiedByUserIid", "ModifiedDate", "Tooltip", "TooltipIsAgentOnly", "IsActive"])]
    public class SubtypeDTO : IModifiedAudit, ICreatedAudit
    {
        [SwaggerSchema("__IID", Nullable = false, ReadOnly = true)]
        public int Iid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int Id { get; set; }

        [MaxLength(50)]
        [SwaggerSchema(Nullable = false)]
        public string Name { get; set; }

        /// <summary>
        /// ParentIid is a non-nullable int, so a body that omits it binds as 0.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public int ParentIid { get; set; }

        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; }

        /// <summary>
        /// Tooltip may be null or a string of up to 256 characters.
        /// </summary>
        [MaxLength(256)]
        [SwaggerSchema(Nullable = true)]
        public string? Tooltip { get; set; }

        /// <summary>
        /// This is a plain bool, so a body that omits it deserializes as false, which matches the
        /// stated default.
        /// </summary>
        [SwaggerSchema("Defaults to `false`.", Nullable = false)]
        public bool TooltipIsAgentOnly { get; set; }

        /// <summary>
        /// The initializer sets IsActive to true when the object is built. Because deserialization
        /// only assigns properties present in the JSON, an omitted IsActive comes out true.
        /// </summary>
        [SwaggerSchema("Defaults to `true`.", Nullable = false)]
        public bool IsActive { get; set; } = true;

        [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
        public int? CreatedByUserIid { get; set; }

        [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? CreatedDate { get; set; }

        [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
        public int? ModifiedByUserIid { get; set; }

        [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? ModifiedDate { get; set; }
    }
}
