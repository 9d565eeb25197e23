namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying ClassDTO.</summary>
public class UpdateClassResponse : ApiResponse<DTO.Classes.ClassDTO> { }
