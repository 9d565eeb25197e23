namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying PriorityDTO.</summary>
public class CreatePriorityResponse : ApiResponse<DTO.Priorities.PriorityDTO> { }
