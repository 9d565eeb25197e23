namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying TaskDTO.</summary>
public class SingleTaskResponse : ApiResponse<DTO.Tasks.TaskDTO> { }
