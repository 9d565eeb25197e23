namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying SubstatusDTO.</summary>
public class UpdateSubstatusResponse : ApiResponse<DTO.SubStatus.SubstatusDTO> { }
