/*
 * Validates a new service level agreement by checking its client type and dates and by asking the
 * repositories whether the referenced client, severity and service level exist. The client type
 * picks which repository checks the client id: organizations, groups or assets.
 */
using FluentValidation;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;

namespace Obverel.Domain.Business.SLA.Validators;

public class CreateServiceLevelAgreementValidator : AbstractValidator<CreateServiceLevelAgreement>
{
    /// <summary>
    /// The list's Contains uses exact, case-sensitive string equality, so "org" or "Org " is
    /// rejected.
    /// </summary>
    private readonly List<string> _validClientTypes = new() { "Org", "Group", "Asset" };

    public CreateServiceLevelAgreementValidator(
        IOrganizationRepository organizationRepository,
        IUserRepository userRepository,
        IAssetRepository assetRepository,
        ISeverityRepository severityRepository,
        IServiceLevelRepository serviceLevelRepository)
    {
        // These three rules are independent, so a null client type reports failures from all of
        // them, because Contains(null) returns false as well.
        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientType).NotNull();
        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientType).NotEmpty();
        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientType).Must(clientType =>
        {
            return _validClientTypes.Contains(clientType);
        });

        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientIid).NotNull();
        // The type comparisons are exact, so at most one existence check runs. An unlisted type
        // skips all three but has already failed the Must rule above.
        When(serviceLevelAgreement => serviceLevelAgreement.ClientType == "Org", () =>
        {
            // The organization is loaded in full, and the cancellation token is not passed on.
            RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientIid)
                .MustAsync(async (int id, CancellationToken token) => await OrganizationExists(id, organizationRepository))
                .WithMessage("{PropertyValue} is not a valid {PropertyName} for Organizations");
        });

        When(serviceLevelAgreement => serviceLevelAgreement.ClientType == "Group", () =>
        {
            RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientIid)
                .MustAsync(async (int iid, CancellationToken cancellationToken) => await userRepository.DoesGroupExist(iid)).WithMessage(
                    "{PropertyValue} is not a valid {PropertyName} for Groups");
        });

        When(serviceLevelAgreement => serviceLevelAgreement.ClientType == "Asset", () =>
        {
            RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientIid)
                .MustAsync(async (int iid, CancellationToken cancellationToken) => await assetRepository.DoesExist(iid)).WithMessage(
                    "{PropertyValue} is not a valid {PropertyName} for Assets");
        });

        // A single id is wrapped in a one-element list so that the bulk DoAllExist check can test
        // one severity.
        RuleFor(serviceLevelAgreement => serviceLevelAgreement.SeverityIid).NotNull()
            .MustAsync(async (iid, cancellationToken) => await severityRepository.DoAllExist(new List<int> { iid}))
            .WithMessage("{PropertyValue} is not a valid {PropertyName}.");

        // Works like the severity rule: one id in a one-item list sent to DoAllExist.
        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ServiceLevelIid).NotNull()
            .MustAsync(async (iid, cancellationToken) => await serviceLevelRepository.DoAllExist(new List<int> { iid}))
            .WithMessage("{PropertyValue} is not a valid {PropertyName}.");

        RuleFor(serviceLevelAgreement => serviceLevelAgreement.StartDate).NotNull();
        RuleFor(serviceLevelAgreement => serviceLevelAgreement.EndDate).NotNull();
    }

    /// <summary>
    /// Existence means only that GetOrganizationAsync returned a non-null organization for the id.
    /// </summary>
    private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository)
    {
        var organization = await organizationRepository.GetOrganizationAsync(organizationId);
        return organization != null;
    }
}
