/*
 * Checks a request to add organization memberships to a user, using the repositories and helpers
 * of the base OrganizationMembershipValidator. For an existing user, each membership is checked in
 * turn: its organization must exist and must not already be on the user. Cascade Stop skips the
 * duplicate check for an organization that does not exist. For an unknown user, one rule always
 * fails on UserNumber.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Template;
using Obverel.Domain.Models.User;
using System;
using System.Linq;

namespace Obverel.Domain.Business.Users.Validators
{
    public class AddOrganizationMembershipValidator : OrganizationMembershipValidator<OrganizationMembershipAdd>
    {
        public AddOrganizationMembershipValidator(IUserRepository userRepository, IOrganizationRepository organizationRepository, IGroupRepository groupRepository, ITemplateRepository templateRepository) : base(userRepository, organizationRepository, groupRepository, templateRepository)
        {
            WhenAsync((rootObject, cancellationToken) => userRepository.DoesExist(rootObject.UserNumber), () =>
            {
                RuleForEach(e => e.Memberships)
                    .Cascade(CascadeMode.Stop)
                    .MustAsync(async (rootObject, g, context, token) =>
                    {
                        // The PropertyId argument makes the message show the membership's Id
                        // instead of the membership object; each rule sets it, because each rule
                        // formats its own message.
                        context.MessageFormatter.AppendArgument("PropertyId", g.Id);
                        return await GetOrg(g.Id) != null;
                    })
                    .WithMessage("Organization ({PropertyId}) is not a valid organization")
                    .MustAsync(
                        async (rootObject, g, context, token) =>
                        {
                            context.MessageFormatter.AppendArgument("PropertyId", g.Id);
                            // The user's current organizations are fetched again for every
                            // membership. For example, if the user is in org 3, the request [3, 7]
                            // fails 3 as "already on the user", and 7 passes when it exists.
                            var currentOrgs = await GetCurrentOrgs(rootObject.UserNumber);
                            return currentOrgs.All(m => m.Id != g.Id);
                        }
                     )

                    .WithMessage("Organization ({PropertyId}) is already on the user");
            })
            .Otherwise(() =>
            {
                // Must(i => false) fails every time, so a missing user is always reported and no
                // membership is checked.
                RuleFor(gm => gm.UserNumber).Must(i => false).WithMessage($"User ({{PropertyValue}}) does not correspond to an existing User");
            });
        }
    }
}
