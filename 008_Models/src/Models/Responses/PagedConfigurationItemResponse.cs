using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of ConfigurationItem.</summary>
public class PagedConfigurationItemResponse : PagedApiResponse<IEnumerable<DTO.ConfigurationItems.ConfigurationItemDTO>> { }
