/*
 * Validates removal of organization memberships. For an existing user, group or template number,
 * each listed membership is rejected if it is that member's primary organization; otherwise the
 * number itself is reported as invalid.
 */
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.User;
using FluentValidation;

namespace Obverel.Domain.Business.Users.Validators;

public class RemoveOrganizationMembershipValidator : OrganizationMembershipValidator<OrganizationMembershipRemove>
{
    public RemoveOrganizationMembershipValidator(
        IUserRepository userRepository,
        IOrganizationRepository organizationRepository,
        IGroupRepository groupRepository,
        ITemplateRepository templateRepository) : base(userRepository, organizationRepository,
        groupRepository, templateRepository)
    {
        // IsMemberValidEntity checks all three repositories, so group and template numbers also
        // pass this gate.
        WhenAsync(async (rootObject, cancellationToken) => await IsMemberValidEntity(rootObject.UserNumber), () =>
        {
            RuleForEach(e => e.Memberships)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (rootObject, g, context, cancellationToken) =>
                {
                    // Makes the membership id available to the {PropertyId} placeholder in the
                    // message.
                    context.MessageFormatter.AppendArgument("PropertyId", g.Id);
                    var primaryId = await GetMemberPrimaryOrganizationId(rootObject.UserNumber);
                    return primaryId != g.Id;
                }).WithMessage("Can not modify Organization ({PropertyId}) as it is a primary organization");
        }).Otherwise(() =>
        {
           // Always fails, so an unknown number yields a single error on UserNumber.
           RuleFor(gm => gm.UserNumber).Must(i => false)
             .WithMessage("User ({PropertyValue}) does not correspond to an existing User");
        });
    }
}
