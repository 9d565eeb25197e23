namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying IssueFormConfigurationDTO.</summary>
public class IssueFormConfigurationResponse : ApiResponse<DTO.Issues.IssueFormConfigurationDTO> { }
