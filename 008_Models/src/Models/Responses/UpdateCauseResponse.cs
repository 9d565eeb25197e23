namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying CauseDTO.</summary>
public class UpdateCauseResponse : ApiResponse<DTO.Causes.CauseDTO> { }
