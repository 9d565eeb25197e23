using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of OrganizationContract.</summary>
public class PagedOrganizationServiceContractResponse : PagedApiResponse<IEnumerable<DTO.Organizations.Contracts.OrganizationContractDTO>> { }
