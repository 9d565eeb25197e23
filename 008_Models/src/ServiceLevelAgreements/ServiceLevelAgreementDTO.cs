/*
 * Represents a service level agreement as the API returns it. It holds the agreement's identity,
 * the service level, client type and client it binds, a default severity, its date range and the
 * four audit fields.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevelAgreements
{

    /// <summary>
    /// Unlike the create model, this Required list names only the ids and the audit fields. The
    /// agreement's own fields are therefore optional in the schema, even though they are
    /// non-nullable value types.
    /// </summary>
    [SwaggerSchema(Description = "__Readonly_Model", Required = ["Iid", "Id", "CreatedByUserIid", "CreatedDate", "ModifiedByUserIid", "ModifiedDate"])]
    public class ServiceLevelAgreementDTO: IModifiedAudit, ICreatedAudit
    {
        [SwaggerSchema("__IID", Nullable = false, ReadOnly = true)]
        public int Iid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int Id { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int ServiceLevelIid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public ServiceLevelAgreementClientTypeDTO ClientType { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int ClientIid { get; set; }

        /// <summary>
        /// Here the field is named DefaultSeverityIid, while the create and update models call it
        /// SeverityIid, so a mapping by property name does not pair the two.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public int DefaultSeverityIid { get; set; }

        /// <summary>
        /// The agreement dates are DateTime without an offset, while the audit dates below are
        /// DateTimeOffset.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public DateTime StartDate { get; set; }

        [SwaggerSchema(Nullable = false)]
        public DateTime EndDate { get; set; }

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
