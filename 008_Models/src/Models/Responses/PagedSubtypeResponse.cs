using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Subtype.</summary>
public class PagedSubtypeResponse : PagedApiResponse<IEnumerable<DTO.Subtypes.SubtypeDTO>> { }
