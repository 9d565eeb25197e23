using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying IEnumerable&lt;OrganizationMembershipDTO&gt;.</summary>
public class MultipleOrganizationMembershipsResponse : ApiResponse<IEnumerable<DTO.Memberships.OrganizationMembershipDTO>> { }
