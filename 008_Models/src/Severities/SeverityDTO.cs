/*
 * Represents a severity as the API returns it: identity, name, description, an optional display
 * order and the four audit fields. Every one of these is listed as required in the schema.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Severities
{

    /// <summary>
    /// DisplayOrder is both listed as required and marked nullable, so the property is always
    /// present in the schema but may hold null.
    /// </summary>
    [SwaggerSchema(Description = "__Readonly_Model", Required = ["Iid", "Id", "Name", "Description", "DisplayOrder", "CreatedByUserIid", "CreatedDate", "ModifiedByUserIid", "ModifiedDate"])]
    public class SeverityDTO: IModifiedAudit, ICreatedAudit
    {
        [SwaggerSchema("__IID", Nullable = false, ReadOnly = true)]
        public int Iid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int Id { get; set; }

        [SwaggerSchema(Nullable = false)]
        [MaxLength(50)]
        public string Name { get; set; }

        [SwaggerSchema(Nullable = false)]
        [MaxLength(256)]
        public string Description { get; set; }

        [SwaggerSchema(Nullable = true)]
        public double? DisplayOrder { get; set; } = null;

        /// <summary>
        /// The audit fields are read-only in the schema and stay null until they are set.
        /// </summary>
        [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
        public int? CreatedByUserIid { get; set; } = null;

        [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? CreatedDate { get; set; } = null;

        [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
        public int? ModifiedByUserIid { get; set; } = null;

        [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
        public DateTimeOffset? ModifiedDate { get; set; } = null;
    }
}
