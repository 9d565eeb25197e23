namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying SubtypeDTO.</summary>
public class UpdateSubtypeResponse : ApiResponse<DTO.Subtypes.SubtypeDTO> { }
