namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying UserDTO.</summary>
public class SingleUserResponse : ApiResponse<DTO.Users.UserDTO> { }
