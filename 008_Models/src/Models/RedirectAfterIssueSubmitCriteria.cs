using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Criteria on a user's RedirectAfterIssueSubmit setting.</summary>
public class RedirectAfterIssueSubmitCriteria : EnumCriteriaDTO<DTO.Users.Enums.RedirectAfterIssueSubmitDTO> { }
