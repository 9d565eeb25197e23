/*
 * Sort key for group memberships; GroupNumber is its only member.
 */
namespace Obverel.Domain.Models.User.Filters;

public enum GroupMembershipSortOptions
{
    GroupNumber
}
