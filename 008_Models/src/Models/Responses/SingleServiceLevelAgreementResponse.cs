namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying ServiceLevelAgreementDTO.</summary>
public class SingleServiceLevelAgreementResponse : ApiResponse<DTO.ServiceLevelAgreements.ServiceLevelAgreementDTO> { }
