/*
 * Validates a request to remove organizations from a group, adding rules to those of its
 * GroupOrganizationMembershipValidator base. The rules chosen depend on an asynchronous existence
 * check of the group number. When the group exists, each listed membership is checked against the
 * group's primary organization. When it does not, a single rule on GroupNumber fails with its own
 * message.
 */
using Obverel.Domain.Business.Groups.Validators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Group;

using FluentValidation;

namespace Obverel.Domain.Business.Groups;

public class RemoveGroupOrganizationMembershipValidator : GroupOrganizationMembershipValidator<GroupOrganizationMembershipRemove>
{
    public RemoveGroupOrganizationMembershipValidator(IUserRepository userRepository,
        IOrganizationRepository organizationRepository, IGroupRepository groupRepository,
        ITemplateRepository templateRepository)
        : base(userRepository, organizationRepository, groupRepository, templateRepository)
    {
        // The group repository is passed in here and also handed to the base class, which provides
        // GetGroup.
        this.WhenAsync(async (rootObject, cancellationToken) =>
                await groupRepository.DoesExist(rootObject.GroupNumber), () =>
            {
                this.RuleForEach(e => e.Memberships)
                    .Cascade(CascadeMode.Stop)
                    .MustAsync(async (rootObject, g, context, token) =>
                    {
                        // Puts the membership's Id into the message arguments so {PropertyId} in
                        // the message below names the organization that failed.
                        context.MessageFormatter.AppendArgument("PropertyId", g.Id);
                        // The group is fetched once per membership, so a request listing three
                        // organizations loads it three times.
                        var group = await this.GetGroup(rootObject.GroupNumber);
                        // A membership fails only when its Id equals the group's
                        // PrimaryOrganizationId, so the primary organization can never be removed
                        // this way.
                        return group.PrimaryOrganizationId != g.Id;
                    })
                    .WithMessage("Can not modify Organization ({PropertyId}) as it is a primary organization");
            })
            .Otherwise(() =>
            {
                // Must(i => false) fails every time, so a missing group always gives this message
                // with {PropertyValue} showing the group number.
                this.RuleFor(gm => gm.GroupNumber)
                    .Must(i => false)
                    .WithMessage("Group ({PropertyValue}) does not correspond to an existing Group");
            });
    }
}
