namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying SettingsDTO.</summary>
public class SettingsResponse : ApiResponse<DTO.System.SettingsDTO> { }
