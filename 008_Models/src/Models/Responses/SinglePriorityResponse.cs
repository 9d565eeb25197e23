namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying PriorityDTO.</summary>
public class SinglePriorityResponse : ApiResponse<DTO.Priorities.PriorityDTO> { }
