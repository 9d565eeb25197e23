namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying ServiceLevelDTO.</summary>
public class UpdateServiceLevelResponse : ApiResponse<DTO.ServiceLevels.ServiceLevelDTO> { }
