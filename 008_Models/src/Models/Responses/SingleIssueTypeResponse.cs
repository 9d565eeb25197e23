namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying IssueTypeDTO.</summary>
public class SingleIssueTypeResponse : ApiResponse<DTO.IssueTypes.IssueTypeDTO> { }
