namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying GroupDTO.</summary>
public class SingleGroupResponse : ApiResponse<DTO.Groups.GroupDTO> { }
