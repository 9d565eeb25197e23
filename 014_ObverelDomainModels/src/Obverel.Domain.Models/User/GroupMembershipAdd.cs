/*
 * Adds one user, by user number, to each listed group.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.User;

public class GroupMembershipAdd
{
    public int UserNumber { get; set; }
    public ICollection<int> Groups { get; set; }
}
