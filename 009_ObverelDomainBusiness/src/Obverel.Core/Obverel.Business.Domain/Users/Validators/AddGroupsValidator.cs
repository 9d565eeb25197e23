/*
 * Checks a request to add groups to a user with FluentValidation rules that depend on whether the
 * user number exists. For an existing user, each group number must match a stored group and must
 * pass the agent-only check in ValidateGroup. For an unknown user, one rule always fails on
 * UserNumber, so only that error is reported and the groups are not checked. Both repositories are
 * stored in fields so the private helpers called inside the async rules can use them.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Template;
using Obverel.Domain.Models.User;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Obverel.Domain.Business.Users.Validators
{
    public class AddGroupsValidator : AbstractValidator<GroupMembershipAdd>
    {
        private readonly IUserRepository _userRepository;
        private readonly IGroupRepository _groupRepository;

        public AddGroupsValidator(IUserRepository userRepository, IGroupRepository groupRepository)
        {
            _userRepository = userRepository;
            _groupRepository = groupRepository;

            // The rules in both branches are registered once, in the constructor; the existence
            // check runs again on each validation and picks which set applies.
            WhenAsync((rootObject, cancellationToken) => _userRepository.DoesExist(rootObject.UserNumber), () =>
                {
                    // Cascade Stop works per element: a group that does not exist never reaches
                    // ValidateGroup, which needs GetGroup to return a group. For example, with
                    // groups [5, 9] where 9 is missing, 9 gets only "not a valid group".
                    RuleForEach(e => e.Groups)
                        .Cascade(CascadeMode.Stop)
                        .MustAsync(async (g, token) => await GetGroup(g) != null)
                        .WithMessage($"Group ({{PropertyValue}}) is not a valid group")
                        .MustAsync((rootObject, g, context, token) => ValidateGroup(rootObject, g, context, token))
                        .WithMessage($"Group ({{PropertyValue}}) can not be added to an end user");
                })
                .Otherwise(() =>
                {
                    // Must(i => false) fails every time, so this branch always reports the missing
                    // user.
                    RuleFor(gm => gm.UserNumber).Must(i => false).WithMessage($"{{PropertyName}} ({{PropertyValue}}) does not correspond to an existing User");
                });
        }

        /// <summary>
        /// Agents may receive any group. For a non-agent, or when GetUser returns null, the group
        /// must not be agent-only; an end user paired with an IsAgentOnly group yields false and
        /// the "end user" message.
        /// </summary>
        private async Task<bool> ValidateGroup(GroupMembershipAdd groupMembership, int group, ValidationContext<GroupMembershipAdd> context, CancellationToken token)
        {
            BaseUser user = await GetUser(groupMembership.UserNumber);
            bool valid = user?.IsAgent ?? false;
            if (!valid)
            {
                // The group is loaded again here, so each existing group is fetched twice during
                // validation.
                var grp = await GetGroup(group);
                valid = !grp.IsAgentOnly;
            }
                
            return valid;
        }

        private Task<User> GetUser(int userNbr) => _userRepository.GetByNbr(userNbr);
        private Task<Group> GetGroup(int groupNumber) => _groupRepository.GetByIdAsync(groupNumber);
    }
}
