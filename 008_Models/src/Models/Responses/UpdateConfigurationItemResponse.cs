namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying ConfigurationItemDTO.</summary>
public class UpdateConfigurationItemResponse : ApiResponse<DTO.ConfigurationItems.ConfigurationItemDTO> { }
