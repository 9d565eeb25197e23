namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying ConfigurationItemDTO.</summary>
public class CreateConfigurationItemResponse : ApiResponse<DTO.ConfigurationItems.ConfigurationItemDTO> { }
