/*
 * Pairs one organization id with the user memberships to add to it.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.User;

public class UserOrganizationMembershipAdd
{
    public int OrganizationId { get; set; }
    public IEnumerable<UserOrganizationMembership> Memberships { get; set; }
}
