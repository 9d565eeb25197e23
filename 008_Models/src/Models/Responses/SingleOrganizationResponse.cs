namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying OrganizationDTO.</summary>
public class SingleOrganizationResponse : ApiResponse<DTO.Organizations.OrganizationDTO> { }
