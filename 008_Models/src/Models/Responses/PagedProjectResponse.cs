using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Project.</summary>
public class PagedProjectResponse : PagedApiResponse<IEnumerable<DTO.Projects.ProjectDTO>> { }
