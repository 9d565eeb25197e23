/*
 * Validates an update to a service level agreement by checking required fields and by using the
 * injected repositories to confirm that the referenced client, severity and service level exist.
 * The client type decides which repository checks ClientIid: organizations, user groups or assets.
 * Because several rules are MustAsync, callers must use ValidateAsync, since FluentValidation
 * throws if this validator is run synchronously.
 */
using FluentValidation;
using Obverel.Domain.Business.Organizations.Validators;
using Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;

namespace Obverel.Domain.Business.SLA.Validators;

public class UpdateServiceLevelAgreementValidator : AbstractValidator<UpdateServiceLevelAgreement>
{
    /// <summary>
    /// Matching is exact and case-sensitive, so "org" fails the membership rule and also matches
    /// none of the When blocks below.
    /// </summary>
    private readonly List<string> _validClientTypes = ["Org", "Group", "Asset"];

    public UpdateServiceLevelAgreementValidator(IOrganizationRepository organizationRepository, IUserRepository userRepository,
        IAssetRepository assetRepository, ISeverityRepository severityRepository, IServiceLevelRepository serviceLevelRepository)
    {
        // The three ClientType rules are declared separately, so a null value reports the NotNull,
        // NotEmpty and membership failures together.
        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientType)
            .NotNull();

        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientType)
            .NotEmpty();

        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientType)
            .Must(clientType =>
            {
                return _validClientTypes.Contains(clientType);
            });

        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientIid)
            .NotNull();

        // At most one of these three blocks applies, because each compares ClientType to a
        // different literal. An unknown or null ClientType runs no existence check on ClientIid
        // and leaves only the membership error.
        When(serviceLevelAgreement => serviceLevelAgreement.ClientType == "Org", () =>
        {
            RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientIid)
                .MustAsync(async (id, token) =>
                {
                    return await OrganizationExists(id, organizationRepository);
                })
                .WithMessage("{PropertyValue} is not a valid {PropertyName} for Organizations");
        });

        When(serviceLevelAgreement => serviceLevelAgreement.ClientType == "Group", () =>
        {
            RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientIid)
                .MustAsync(async (iid, cancellationToken) =>
                {
                    return await userRepository.DoesGroupExist(iid);
                })
                .WithMessage("{PropertyValue} is not a valid {PropertyName} for Groups");
        });

        When(serviceLevelAgreement => serviceLevelAgreement.ClientType == "Asset", () =>
        {
            RuleFor(serviceLevelAgreement => serviceLevelAgreement.ClientIid)
                .MustAsync(async (iid, cancellationToken) =>
                {
                    return await assetRepository.DoesExist(iid);
                })
                .WithMessage("{PropertyValue} is not a valid {PropertyName} for Assets");
        });

        // The identifier is wrapped in a one-element collection for DoAllExist. WithMessage
        // changes only the MustAsync message, so the NotNull failure keeps its default text.
        RuleFor(serviceLevelAgreement => serviceLevelAgreement.SeverityIid)
            .NotNull()
            .MustAsync(async (iid, cancellationToken) =>
            {
                return await severityRepository.DoAllExist([iid]);
            })
            .WithMessage("{PropertyValue} is not a valid {PropertyName}.");

        RuleFor(serviceLevelAgreement => serviceLevelAgreement.ServiceLevelIid)
            .NotNull()
            .MustAsync(async (iid, cancellationToken) =>
            {
                return await serviceLevelRepository.DoAllExist([iid]);
            })
            .WithMessage("{PropertyValue} is not a valid {PropertyName}.");

        RuleFor(serviceLevelAgreement => serviceLevelAgreement.StartDate)
            .NotNull();

        RuleFor(serviceLevelAgreement => serviceLevelAgreement.EndDate)
            .NotNull();

        //if updating
        RuleFor(serviceLevelAgreement => serviceLevelAgreement.Id)
            .NotNull();
    }

    /// <summary>
    /// Treats any non-null result from GetOrganizationAsync as proof that the organization exists;
    /// the loaded organization is then discarded.
    /// </summary>
    private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository)
    {
        var organization = await organizationRepository.GetOrganizationAsync(organizationId);
        return organization is not null;
    }
}
