namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying DepartmentDTO.</summary>
public class CreateDepartmentResponse : ApiResponse<DTO.Departments.DepartmentDTO> { }
