/*
 * Validates a request to add organization memberships to a group, using lookups inherited from
 * GroupOrganizationMembershipValidator. The rules depend on whether the group exists: if it does,
 * each membership entry is checked; if not, one error on GroupNumber is raised and no entry is
 * checked.
 */
using FluentValidation;
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using System;
using System.Linq;

namespace Obverel.Domain.Business.Groups
{
    public class AddGroupOrganizationMembershipValidator : GroupOrganizationMembershipValidator<GroupOrganizationMembershipAdd>
    {
        public AddGroupOrganizationMembershipValidator(
            IUserRepository userRepository,
            IOrganizationRepository organizationRepository,
            IGroupRepository groupRepository,
            ITemplateRepository templateRepository) : base(userRepository, organizationRepository, groupRepository, templateRepository)
        {
            WhenAsync((rootObject, cancellationToken) => groupRepository.DoesExist(rootObject.GroupNumber), () =>
            {
                // With CascadeMode.Stop, an entry whose organization isn't found skips the second
                // check, and GetCurrentOrgs is called once for each entry that reaches it.
                RuleForEach(e => e.Memberships).Cascade(CascadeMode.Stop).MustAsync(async (rootObject, g, context, token) =>
                {
                    context.MessageFormatter.AppendArgument("PropertyId", g.Id);
                    return await GetOrg(g.Id) != null;
                }).WithMessage("Organization ({PropertyId}) is not a valid organization").MustAsync(async (rootObject, g, context, token) =>
                {
                    context.MessageFormatter.AppendArgument("PropertyId", g.Id);
                    var currentOrgs = await GetCurrentOrgs(rootObject.GroupNumber);
                    // Compares only against organizations already on the group, so two entries in
                    // one request with the same new Id both pass.
                    return currentOrgs.All(m => m.Id != g.Id);
                }).WithMessage("Organization ({PropertyId}) is already on the group");
            }
            ).Otherwise(() =>
            {
                // The predicate always fails, which turns the missing group into a validation
                // error.
                RuleFor(gm => gm.GroupNumber)
                    .Must(i => false)
                    .WithMessage("User ({PropertyValue}) does not correspond to an existing group");
            });
        }
    }
}
