namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying IssueUdfDefinitionsDTO.</summary>
public class IssueUserDefinedFieldDefinitionsResponse : ApiResponse<DTO.Issues.Udfs.IssueUdfDefinitionsDTO> { }
