namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying SeverityDTO.</summary>
public class SingleSeverityResponse : ApiResponse<DTO.Severities.SeverityDTO> { }
