namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying ProjectDTO.</summary>
public class SingleProjectResponse : ApiResponse<DTO.Projects.ProjectDTO> { }
