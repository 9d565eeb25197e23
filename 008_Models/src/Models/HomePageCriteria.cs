using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Criteria on a user's HomePage setting.</summary>
public class HomePageCriteria : EnumCriteriaDTO<DTO.Users.Enums.HomePageDTO> { }
