/*
 * Handles a request to add user memberships to an organization. The initiating user's claim is
 * checked first. The organization id and memberships are then validated together, and only a valid
 * request reaches the repository write. Every outcome, including exceptions, comes back as a
 * ServiceLayerResponse carrying info entries rather than as a thrown error, and failures are
 * logged before the method returns.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Organizations;

public class UserOrganizationMembershipsInteractor : IUserOrganizationMembershipsInteractor
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IOrganizationRepository _organizationRepository;
    private readonly IValidator<UserOrganizationMembershipAdd> _addValidator;
    private readonly ILogger<UserOrganizationMembershipsInteractor> _logger;
    
    
    public UserOrganizationMembershipsInteractor(IClaimsAuthorizer claimsAuthorizer, IOrganizationRepository organizationRepository, IValidator<UserOrganizationMembershipAdd> addValidator, ILogger<UserOrganizationMembershipsInteractor> logger)
    {
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
        _organizationRepository = organizationRepository ?? throw new ArgumentNullException(nameof(organizationRepository));
        _addValidator = addValidator ?? throw new ArgumentNullException(nameof(addValidator));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<ServiceLayerResponse<object>> Add(Int32 organizationId, IEnumerable<UserOrganizationMembership> memberships, Users.Interfaces.IUserIds initiatingUser)
    {
        try
        {
            // Authorization comes first, so an unauthorized user gets no validation feedback about
            // the organization or its members.
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.OrganizationMembershipAdd, initiatingUser))
            {
                try
                {
                    // The two arguments are wrapped in one object so the validator can check the
                    // memberships against the given organization.
                    var validationResult = await _addValidator.ValidateAsync(new UserOrganizationMembershipAdd()
                    {
                        OrganizationId = organizationId,
                        Memberships = memberships
                    });

                    if (validationResult.IsValid)
                    {
                        // The write runs only when every rule passed, and the initiating user's Id
                        // is passed along with the memberships.
                        await _organizationRepository.AddMemberships(organizationId, memberships, initiatingUser.Id);
                    }


                    // The same return serves both outcomes. When validation failed, nothing was
                    // written and the validation failures are attached as info, so callers tell
                    // the outcomes apart by those entries.
                    return NewResponse().AddInfo(validationResult.ToValidationErrors());
                }
                catch (Exception ex)
                {
                    // Exceptions from validation or the repository write end here and become a
                    // generic Failure message, so the details stay in the log.
                    _logger.Error("A problem occurred while adding the Organization Memberships", ex);
                    return NewResponse().AddInfo<Failure>("A problem occurred while adding the Organization Memberships");
                }
            }
            else
            {
                return NewResponse().AddInfo<Unauthorized>("User is not authorized to add organization memberships for user");
            }
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
            return NewResponse().AddInfo<Failure>("A problem occurred while trying to add organization memberships for user");
        }
    }

    private ServiceLayerResponse<Object> NewResponse() => new ServiceLayerResponse<object>();
}
