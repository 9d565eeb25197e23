namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying ServiceLevelDTO.</summary>
public class CreateServiceLevelResponse : ApiResponse<DTO.ServiceLevels.ServiceLevelDTO> { }
