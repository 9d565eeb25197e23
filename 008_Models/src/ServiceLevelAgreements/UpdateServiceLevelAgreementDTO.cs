/*
 * Inherits every create field, so an update sends the same six required values as a create. Only
 * the schema title differs.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevelAgreements
{

    [SwaggerSchema("__Update_Model", Required = ["ServiceLevelIid", "ClientType", "ClientIid", "SeverityIid", "StartDate", "EndDate"])]
    public class UpdateServiceLevelAgreementDTO : CreateServiceLevelAgreementDTO
    {

    }
}
