namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying IssueDTO.</summary>
public class CreateIssueResponse : ApiResponse<DTO.Issues.IssueDTO> { }
