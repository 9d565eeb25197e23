namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying SubtypeDTO.</summary>
public class CreateSubtypeResponse : ApiResponse<DTO.Subtypes.SubtypeDTO> { }
