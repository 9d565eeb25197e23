namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying LocationDTO.</summary>
public class UpdateLocationResponse : ApiResponse<DTO.Locations.LocationDTO> { }
