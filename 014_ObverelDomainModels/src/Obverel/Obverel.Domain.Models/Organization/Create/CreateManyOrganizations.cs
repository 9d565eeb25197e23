/*
 * Holds a batch of organization creation requests, starting as an empty list.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Organization
{
    public class CreateManyOrganizations
    {
        public IEnumerable<CreateOrganization> Organizations { get; set; } = new List<CreateOrganization>();
    }
}
