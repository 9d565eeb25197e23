namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying SolutionDTO.</summary>
public class UpdateSolutionResponse : ApiResponse<DTO.Solutions.SolutionDTO> { }
