using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Criteria on a user's TimeZone setting.</summary>
public class TimeZoneCriteria : EnumCriteriaDTO<DTO.Users.Enums.TimeZonesDTO> { }
