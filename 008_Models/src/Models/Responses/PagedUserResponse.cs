using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of User.</summary>
public class PagedUserResponse : PagedApiResponse<IEnumerable<DTO.Users.UserDTO>> { }
