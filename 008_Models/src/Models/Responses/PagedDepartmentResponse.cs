using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Department.</summary>
public class PagedDepartmentResponse : PagedApiResponse<IEnumerable<DTO.Departments.DepartmentDTO>> { }
