namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying SubstatusDTO.</summary>
public class CreateSubstatusResponse : ApiResponse<DTO.SubStatus.SubstatusDTO> { }
