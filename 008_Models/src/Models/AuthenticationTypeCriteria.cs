using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Criteria on a user's AuthenticationType setting.</summary>
public class AuthenticationTypeCriteria : EnumCriteriaDTO<DTO.Users.UserAuthenticationType> { }
