/*
 * Validates a request to add organization memberships. The organization id must name an existing
 * organization. Only then is each membership's Iid checked against the ids the base class reports
 * as valid, with a failure added for each unmatched id.
 */
using FluentValidation;
using Obverel.Domain.Business.Users.Validators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Organizations.Validators;

public class AddUserOrganizationMembershipValidator : OrganizationMembershipValidator<UserOrganizationMembershipAdd>
{
    private readonly IOrganizationRepository _organizationRepository;

    public AddUserOrganizationMembershipValidator(IOrganizationRepository organizationRepository, IUserRepository userRepository, IGroupRepository groupRepository, ITemplateRepository templateRepository) : base(userRepository, organizationRepository, groupRepository, templateRepository)
    {
        _organizationRepository = organizationRepository;

        // DependentRules nests the membership check, so it is skipped when the organization lookup
        // fails and no per-user errors are reported for a missing organization.
        RuleFor(e => e.OrganizationId)
            .MustAsync(async (id, token) => await OrganizationExists(id, _organizationRepository))
            .WithMessage("Organization ({PropertyValue}) does not correspond to an existing Organization").DependentRules(() =>
            {

                RuleFor(e => e.Memberships)
                    .CustomAsync(async (memberships, context, token) =>
                    {
                        var memberIds = memberships.Select(x => x.Iid).ToList();
                        var membershipIds = await this.GetValidMembershipIds(memberships);
                        // Except yields distinct ids, so a repeated bad id produces one failure.
                        // For Iids 3, 5, 5, 9 with only 3 valid, failures are raised for 5 and 9.
                        var invalidMemberships = memberIds.Except(membershipIds);
                        foreach (var invalidMemberId in invalidMemberships)
                        {
                            // The argument is set before AddFailure so the message formats with
                            // the current id.
                            context.MessageFormatter.AppendArgument("PropertyId", invalidMemberId);
                            context.AddFailure("User ({PropertyId}) does not correspond to an existing User");
                        }
                    });
            });
    }

    private static async Task<Boolean> OrganizationExists(Int32 organizationId, IOrganizationRepository organizationRepository)
    {
        return await organizationRepository.GetOrganizationAsync(organizationId) != null;
    }
}
