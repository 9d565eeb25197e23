namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying OrganizationUdfDefinitionsDTO.</summary>
public class OrganizationUserDefinedFieldDefinitionsResponse : ApiResponse<DTO.Organizations.Udfs.OrganizationUdfDefinitionsDTO> { }
