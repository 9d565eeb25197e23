/*
 * Read-only view of an organization's contract: identifiers, a name, begin and end dates held as
 * strings, and hour totals. Every property is marked read-only in the Swagger schema, so clients
 * receive these values but do not send them.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations.Contracts
{
    public class OrganizationContractDTO
    {
        [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
        public int Iid { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public int Id { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public int OrganizationId { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public string? ContractName { get; set; }

        /// <summary>
        /// The dates are plain strings, so their format is whatever the producer writes; nothing
        /// here parses them.
        /// </summary>
        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public string? BeginDate { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public string? EndDate { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public float Hours { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public float? HoursUsed { get; set; }

        /// <summary>
        /// This class does not derive HoursBalance from Hours and HoursUsed; whatever fills the
        /// object sets all three.
        /// </summary>
        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public float HoursBalance { get; set; }

        [SwaggerSchema(ReadOnly = true, Nullable = false)]
        public bool RequireHours { get; set; }
    }
}
