/*
 * Group membership filter validator whose empty constructor adds no rules beyond the
 * FilterValidator base.
 */
using Obverel.Domain.Models.User.Filters;

namespace Obverel.Domain.Business.Users.Validators;

public class GroupMembershipFilterValidator : FilterValidator<GroupMembershipFilter, GroupMembershipSortOptions>
{
    public GroupMembershipFilterValidator()
    {
    }
}
