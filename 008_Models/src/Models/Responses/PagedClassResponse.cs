using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Class.</summary>
public class PagedClassResponse : PagedApiResponse<IEnumerable<DTO.Classes.ClassDTO>> { }
