namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying IssueTaskDTO.</summary>
public class CreateIssueTaskResponse : ApiResponse<DTO.Issues.Tasks.IssueTaskDTO> { }
