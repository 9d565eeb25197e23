/*
 * Carries the fields a caller sends to create a service level agreement. These link a service
 * level, a client of a given type and a severity over a start and end date.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevelAgreements
{

    [SwaggerSchema("__Create_Model", Required = ["ServiceLevelIid", "ClientType", "ClientIid", "SeverityIid", "StartDate", "EndDate"])]
    public class CreateServiceLevelAgreementDTO
    {

        [SwaggerSchema(Nullable = false)]
        public int ServiceLevelIid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public ServiceLevelAgreementClientTypeDTO ClientType { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int ClientIid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public int SeverityIid { get; set; }

        /// <summary>
        /// StartDate and EndDate are DateTime, not DateTimeOffset, so no offset travels with them.
        /// No attribute here ties EndDate to StartDate.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public DateTime StartDate { get; set; }

        [SwaggerSchema(Nullable = false)]
        public DateTime EndDate { get; set; }

    }
}
