/*
 * Read model for a solution that is returned rather than accepted. It extends UpdateSolutionDTO
 * with the internal Iid, the public Id and four audit fields, and it implements both audit
 * interfaces.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Solutions
{
    /// <summary>
    /// Name and DisplayOrder are listed as required but are not declared in this class. The
    /// Required list and the ReadOnly flags only shape the generated OpenAPI schema and are not
    /// checked at binding.
    /// </summary>
    [SwaggerSchema(Description = "__Readonly_Model", Required = ["Iid", "Id", "Name", "DisplayOrder", "CreatedByUserIid", "CreatedDate", 
        "ModifiedByUserIid", "ModifiedDate"])]
    public class SolutionDTO : UpdateSolutionDTO, IModifiedAudit, ICreatedAudit
    {
        [SwaggerSchema("__IID", Nullable = false, ReadOnly = true)]
        public int Iid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int Id { get; set; }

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
