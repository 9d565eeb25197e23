/*
 * A patch request that names an organization and the ordered operations to apply to it.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Organization;

public class PatchOrganizationRequest : IPatch
{
    public int OrganizationId { get; set; }
    public IList<PatchRequest> Operations { get; set; }
}
