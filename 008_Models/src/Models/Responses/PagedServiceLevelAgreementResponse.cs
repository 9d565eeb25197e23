using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of ServiceLevelAgreement.</summary>
public class PagedServiceLevelAgreementResponse : PagedApiResponse<IEnumerable<DTO.ServiceLevelAgreements.ServiceLevelAgreementDTO>> { }
