namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying LocationDTO.</summary>
public class CreateLocationResponse : ApiResponse<DTO.Locations.LocationDTO> { }
