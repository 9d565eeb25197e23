namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying UserUdfDefinitionsDTO.</summary>
public class UserUserDefinedFieldsDefinitionsResponse : ApiResponse<DTO.Users.Udfs.UserUdfDefinitionsDTO> { }
