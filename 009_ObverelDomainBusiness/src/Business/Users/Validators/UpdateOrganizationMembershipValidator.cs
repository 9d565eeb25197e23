/*
 * Validates organization membership updates for a user. Each listed membership must not be the
 * user's primary organization and must be one the user already belongs to. An unknown user number
 * fails with a single error.
 */
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.User;
using FluentValidation;

namespace Obverel.Domain.Business.Users.Validators;

public class UpdateOrganizationMembershipValidator : OrganizationMembershipValidator<OrganizationMembershipUpdate>
{
    public UpdateOrganizationMembershipValidator(
        IUserRepository userRepository,
        IOrganizationRepository organizationRepository,
        IGroupRepository groupRepository,
        ITemplateRepository templateRepository) : base(userRepository, organizationRepository,
        groupRepository, templateRepository)
    {
        // Only the user repository is consulted here, so group and template numbers fall through
        // to Otherwise.
        WhenAsync(async (rootObject, cancellationToken) => await GetUser(rootObject.UserNumber) is not null, () =>
        {
            // CascadeMode.Stop skips the membership check for an item already rejected as primary,
            // so each item reports at most one error.
            RuleForEach(e => e.Memberships)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (rootObject, g, context, token) =>
                {
                    context.MessageFormatter.AppendArgument("PropertyId", g.Id);
                    // The user is fetched again for each item; the When condition means it existed
                    // when the rules started.
                    var user = await GetUser(rootObject.UserNumber);
                    return user.PrimaryOrganization?.Id != g.Id;
                }).WithMessage("Can not modify Organization ({PropertyId}) as it is a primary organization")
                .MustAsync(async (rootObject, g, context, token) =>
                {
                    context.MessageFormatter.AppendArgument("PropertyId", g.Id);
                    // The membership list is reloaded for each item, and one with a matching Id is
                    // required.
                    var membership = await GetCurrentOrgs(rootObject.UserNumber);
                    return membership.Any(o => o.Id == g.Id);
                }).WithMessage("User is not currently a member of Organization ({PropertyId})");
        }).Otherwise(() =>
        {
           // Always fails, so an unknown user number produces exactly one error.
           RuleFor(gm => gm.UserNumber).Must(i => false)
             .WithMessage("User ({PropertyValue}) does not correspond to an existing User");
        });
    }
}
