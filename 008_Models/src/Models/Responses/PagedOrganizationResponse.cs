using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Organization.</summary>
public class PagedOrganizationResponse : PagedApiResponse<IEnumerable<DTO.Organizations.OrganizationDTO>> { }
