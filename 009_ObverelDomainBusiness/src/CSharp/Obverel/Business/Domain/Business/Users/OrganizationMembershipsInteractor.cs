/*
 * Reads and changes the organization memberships of one member, who is identified by an int
 * number. Add, Update and Remove share one sequence: a claim check, then an existence check, then
 * FluentValidation of a request object, then a single repository write. Any exception in that
 * sequence is logged and returned as a Failure response. Get picks between an admin query and a
 * restricted query, depending on a license permission. The two Set overloads read the current
 * memberships and the ones the initiating user can see, work out by Id what to add, remove and
 * update, and then call the repository in that order.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.Translation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Users;

public class OrganizationMembershipsInteractor : IOrganizationMembershipsInteractor
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
    private readonly IOrganizationMembershipRepository _organizationMembershipRepository;
    private readonly IUserRepository _userRepository;
    private readonly IGroupRepository _groupRepository;
    private readonly ILogger<OrganizationMembershipsInteractor> _logger;
    private readonly IValidator<OrganizationMembershipAdd> _addValidator;
    private readonly IValidator<OrganizationMembershipUpdate> _updateValidator;
    private readonly IValidator<OrganizationMembershipRemove> _removeValidator;

    public OrganizationMembershipsInteractor(
        IEntityClaimsAuthorizer entityClaimsAuthorizer,
        IClaimsAuthorizer claimsAuthorizer,
        ILogger<OrganizationMembershipsInteractor> logger,
        IValidator<OrganizationMembershipAdd> addValidator,
        IValidator<OrganizationMembershipUpdate> updateValidator,
        IValidator<OrganizationMembershipRemove> removeValidator,
        IApplicationLicenseInteractor applicationLicenseInteractor,
        IOrganizationMembershipRepository organizationMembershipRepository,
        IUserRepository userRepository,
        IGroupRepository groupRepository)
    {
        // Only claimsAuthorizer, logger and applicationLicenseInteractor are null-checked here.
        // The other dependencies are stored as given, so a null one fails only when it is first
        // used.
        _entityClaimsAuthorizer = entityClaimsAuthorizer;
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _addValidator = addValidator;
        _updateValidator = updateValidator;
        _removeValidator = removeValidator;
        _applicationLicenseInteractor = applicationLicenseInteractor ?? throw new ArgumentNullException(nameof(applicationLicenseInteractor));
        _organizationMembershipRepository = organizationMembershipRepository;
        _userRepository = userRepository;
        _groupRepository = groupRepository;
    }

    /// <inheritdoc />
    public async Task<ServiceLayerResponse<IEnumerable<OrganizationMembership>>> Get(int memberUserNumber, IUserIds initiatingUser)
    {
        // The entity check is keyed by the member's number as a string, so the claim applies to
        // that specific user. No try/catch surrounds Get, so exceptions from the authorizer or
        // repository reach the caller.
        if (!await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.PublicUserOrganizationMembershipView, memberUserNumber.ToString(), initiatingUser))
        {
            // Unlike Add, Update and Remove, a failed check here reports Unauthorized, not a
            // masked NotFound.
            return NewResponse()
                .AddInfo<Unauthorized>("User is not authorized to view organization memberships for users");
        }

        IEnumerable<OrganizationMembership> result;

        // The license permission only chooses which repository query runs. Without it, the
        // restricted query limits the result to what the initiating user may see.
        if (_applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.OrganizationMembershipView))
        {
            // Admin Context - See all
            result = await _organizationMembershipRepository.GetOrganizationMembershipsRequestingUserCanSeeAsUserAdmin(memberUserNumber, initiatingUser.Id);
        }
        else
        {
            result = await _organizationMembershipRepository.GetOrganizationMembershipsRequestingUserCanSee(memberUserNumber, initiatingUser.Id);
        }

        // SetData stores whatever the repository returned; an empty result still succeeds.
        return NewResponse().SetData(result);
    }

    private ServiceLayerResponse GenerateUserNotFoundResponse(int userIid)
    {
        return new ServiceLayerResponse().AddInfo<NotFound>($"User ({userIid}) not found");
    }
    //This is important to protect against malicious Users users' trying to discover the names of users in least permissioned scenarios
    private ServiceLayerResponse GenerateUserNotFoundResponseInsteadOfUnauthorizedToLimitKnowledgeOfExistenseOfUnviewableUser(int userIid)
    {
        // This returns exactly the same NotFound text as a genuinely missing user. A caller who
        // fails the entity check cannot tell whether the user exists.
        return GenerateUserNotFoundResponse(userIid);
    }

    /// <inheritdoc />
    public async Task<ServiceLayerResponse> Add(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser)
    {
        try
        {
            // Holding the Create claim on its own is enough: the Update claim and the per-user
            // entity check are then skipped entirely.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.OrganizationMembershipCreate, initiatingUser))
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.OrganizationMembershipUpdate, initiatingUser))
                {
                    return NewResponse()
                        .AddInfo<Unauthorized>("User is not authorized to add organization memberships for users");
                }

                // This check is reached only with the Update claim but not the Create claim. It
                // then also requires edit rights on this particular member.
                if (!await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.PublicUserOrganizationMembershipEdit, memberUserNumber.ToString(), initiatingUser))
                {
                    return GenerateUserNotFoundResponseInsteadOfUnauthorizedToLimitKnowledgeOfExistenseOfUnviewableUser(memberUserNumber);
                }
            }

            // The existence check runs after authorization. An unauthorized caller therefore gets
            // the masked NotFound before the real lookup happens, so both paths look the same from
            // outside.
            if (!await _userRepository.DoesExist(memberUserNumber))
            {
                return NewResponse()
                    .AddInfo<NotFound>($"User ({memberUserNumber}) not found");
            }

            // The member number travels with the memberships so that validation rules can inspect
            // both together.
            OrganizationMembershipAdd organizationMembershipAdd = new()
            {
                Memberships = memberships,
                UserNumber = memberUserNumber
            };

            var validationResult = await _addValidator.ValidateAsync(organizationMembershipAdd);

            // Nothing is written unless every validation rule passes. A failure turns all the
            // validation errors into response info instead.
            if (validationResult.IsValid)
            {
                await _organizationMembershipRepository.AddOrganizationMemberships(memberUserNumber, memberships, initiatingUser.Id);
                return NewResponse();
            }

            return NewResponse()
                .AddInfo(validationResult.ToValidationErrors());
        }
        catch (Exception ex)
        {
            // The catch also covers exceptions from the authorizers, the existence check and the
            // validator. All of them become the same generic Failure, and the details go only to
            // the log.
            _logger.LogError(ex, "A problem occurred while adding the Organization Memberships");
            return NewResponse().AddInfo<Failure>("A problem occurred while adding the Organization Memberships");
        }
    }

    /// <inheritdoc />
    public async Task<ServiceLayerResponse> Update(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser)
    {
        try
        {
            // Authorization follows the same rule as Add: the Create claim alone bypasses both the
            // Update claim and the entity check.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.OrganizationMembershipCreate, initiatingUser))
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.OrganizationMembershipUpdate, initiatingUser))
                {
                    return NewResponse()
                        .AddInfo<Unauthorized>("User is not authorized to update organization memberships for users");
                }

                if (!await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.PublicUserOrganizationMembershipEdit, memberUserNumber.ToString(), initiatingUser))
                {
                    return GenerateUserNotFoundResponseInsteadOfUnauthorizedToLimitKnowledgeOfExistenseOfUnviewableUser(memberUserNumber);
                }
            }

            if (!await _userRepository.DoesExist(memberUserNumber))
            {
                return NewResponse()
                    .AddInfo<NotFound>($"User ({memberUserNumber}) not found");
            }

            OrganizationMembershipUpdate organizationMembershipUpdate = new()
            {
                Memberships = memberships,
                UserNumber = memberUserNumber
            };

            // The update validator gets its own request type, so its rules can differ from those
            // used for add and remove.
            var validationResult = await _updateValidator.ValidateAsync(organizationMembershipUpdate);

            if (validationResult.IsValid)
            {
                // Update Memberships
                await _organizationMembershipRepository.UpdateOrganizationMemberships(memberUserNumber, memberships, initiatingUser.Id);
                return NewResponse();
            }

            return NewResponse()
                .AddInfo(validationResult.ToValidationErrors());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "A problem occurred while updating the Organization Memberships");
            return NewResponse().AddInfo<Failure>("A problem occurred while updating the Organization Memberships");
        }
    }

    /// <inheritdoc />
    public async Task<ServiceLayerResponse> Remove(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser)
    {
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.OrganizationMembershipCreate, initiatingUser))
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.OrganizationMembershipUpdate, initiatingUser))
                {
                    return NewResponse()
                        .AddInfo<Unauthorized>("User is not authorized to remove organization memberships for users");
                }

                if (!await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.PublicUserOrganizationMembershipEdit, memberUserNumber.ToString(), initiatingUser))
                {
                    return GenerateUserNotFoundResponseInsteadOfUnauthorizedToLimitKnowledgeOfExistenseOfUnviewableUser(memberUserNumber);
                }
            }

            // Removal also accepts a number that exists as a group. For example, 42 passes this
            // check if it is not a user but is a group.
            if (!await _userRepository.DoesExist(memberUserNumber) && !await _groupRepository.DoesExist(memberUserNumber))
            {
                return NewResponse()
                    .AddInfo<NotFound>($"User ({memberUserNumber}) not found");
            }

            OrganizationMembershipRemove organizationMembershipRemove = new()
            {
                Memberships = memberships,
                UserNumber = memberUserNumber
            };

            var validationResult = await _removeValidator.ValidateAsync(organizationMembershipRemove);

            if (validationResult.IsValid)
            {
                // Remove Memberships
                await _organizationMembershipRepository.RemoveOrganizationMemberships(memberUserNumber, memberships, initiatingUser.Id);
                // A successful removal returns an empty response, with no data and no info.
                return NewResponse();
            }

            return NewResponse()
                .AddInfo(validationResult.ToValidationErrors());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "A problem occurred while removing the Organization Memberships");
            return NewResponse().AddInfo<Failure>("A problem occurred while removing the Organization Memberships");
        }
    }

    /// <summary>
    /// Updates the Organization Memberships of a User to match the ones provided.
    /// Kind of like a set. Organization memberships not in the enumerable provided would be removed,
    ///   unless the initiating user cannot see them.
    ///   Organization memberships in the enumerable not already members would be added.
    ///   Already member organization memberships would be updated where they differ.
    /// </summary>
    public async Task<ServiceLayerResponse> Set(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser)
    {
        // The comparer only decides whether two memberships with the same Id differ; matching is
        // always done by Id.
        OrganizationMembershipComparer comparer = new();

        try
        {
            // Unlike Add, Update and Remove, this overload makes no claim check, existence check
            // or validation call before writing. Both reads are materialized into lists, so the
            // later LINQ queries work on this snapshot, not on the repository.
            var currentMemberships = (await _organizationMembershipRepository.GetOrganizationMemberships(memberUserNumber)).ToList();
            var canSeeMemberships = (await _organizationMembershipRepository.GetOrganizationMembershipsRequestingUserCanSee(memberUserNumber, initiatingUser.Id)).ToList();

            // These are the current memberships, matched by Id, that the initiating user cannot
            // see. They are merged into the target set so that omitting them from the request
            // never removes them.
            var membershipsUnauthorized = currentMemberships.Where(c => canSeeMemberships.All(s => s.Id != c.Id)).ToList();

            // Union removes duplicates using the membership type's default equality, not by Id. A
            // null memberships argument throws here and ends up as the Failure response.
            var newMemberships = memberships.Union(membershipsUnauthorized).ToList();

            // Worked example: current {1,2,3}, visible {1,2}, requested {2',4}, where 2' differs
            // from 2. Unauthorized is {3} and the target set is {2',4,3}. So toAdd is {4},
            // toRemove is {1}, toUpdate is {2'}, and 3 is kept.
            var membershipsToAdd = newMemberships.Where(newMembership => currentMemberships.All(existingMembership => existingMembership.Id != newMembership.Id));

            var membershipsToRemove = currentMemberships.Where(existingMembership => newMemberships.All(newMembership => newMembership.Id != existingMembership.Id));

            // Only Ids present both now and in the target set, where the comparer reports a
            // non-zero difference, are updated. Unchanged memberships cause no write.
            var membershipsToUpdate = newMemberships.Where(newMembership =>
                currentMemberships.Any(currentMembership => currentMembership.Id == newMembership.Id && 0 != comparer.Compare(currentMembership, newMembership)));

            // These three queries are deferred. They run when the repository enumerates them, but
            // they read only the in-memory lists, so an earlier write does not change a later set.
            // If a later call throws, this method does not undo the earlier ones.
            await _organizationMembershipRepository.AddOrganizationMemberships(memberUserNumber, membershipsToAdd, initiatingUser.Id);
            await _organizationMembershipRepository.RemoveOrganizationMemberships(memberUserNumber, membershipsToRemove, initiatingUser.Id);
            await _organizationMembershipRepository.UpdateOrganizationMemberships(memberUserNumber, membershipsToUpdate, initiatingUser.Id);
        }
        catch (Exception ex)
        {
            // Failures from the reads or any of the three writes all end here with the same
            // message.
            _logger.LogError(ex, "A problem occurred while adding the Organization Memberships");
            return new ServiceLayerResponse().AddInfo<Failure>("A problem occurred while adding the Organization Memberships");
        }

        return new ServiceLayerResponse();
    }

    /// <summary>
    /// Updates the primary organization and the Organization Memberships of a User.
    ///   Organization memberships to add that are not already members would be added.
    ///   Current organization memberships listed to remove would be removed.
    ///   Current organization memberships listed to update would be updated where they differ.
    /// </summary>
    public async Task<ServiceLayerResponse> Set(string memberUserId, int memberUserNumber, int primaryOrganizationId, IEnumerable<OrganizationMembership> membershipsToAdd, IEnumerable<OrganizationMembership> membershipsToRemove, IEnumerable<OrganizationMembership> membershipsToUpdate, IUserIds initiatingUser)
    {
        OrganizationMembershipComparer comparer = new();

        try
        {
            // As in the other overload, nothing here checks claims, existence or validation before
            // the writes. The caller supplies the three lists explicitly instead of one target
            // set.
            var currentMemberships = (await _organizationMembershipRepository.GetOrganizationMemberships(memberUserNumber)).ToList();
            var canSeeMemberships = (await _organizationMembershipRepository.GetOrganizationMembershipsRequestingUserCanSee(memberUserNumber, initiatingUser.Id)).ToList();

            var membershipsUnauthorized = currentMemberships.Where(c => canSeeMemberships.All(s => s.Id != c.Id)).ToList();

            // An entry in membershipsToAdd is added only when its Id is not already among the
            // current memberships.
            var newMemberships = membershipsToAdd.EmptyEnumerableIfNull().Union(membershipsUnauthorized).ToList();

            var filteredMembershipsToAdd = newMemberships.Where(newMembership => currentMemberships.All(existingMembership => existingMembership.Id != newMembership.Id));

            // Removal starts from the current memberships and keeps those whose Id appears in
            // membershipsToRemove. A listed Id the member does not hold is simply ignored.
            var filteredMembershipsToRemove = currentMemberships.Where(cm => membershipsToRemove.EmptyEnumerableIfNull().Any(mtr => mtr.Id == cm.Id));

            // A listed update is applied only if a current membership has the same Id and the
            // comparer finds it different. Unknown Ids and unchanged entries are dropped.
            var filteredMembershipsToUpdate = membershipsToUpdate.EmptyEnumerableIfNull().Where(newMembership =>
                currentMemberships.Any(currentMembership => currentMembership.Id == newMembership.Id && 0 != comparer.Compare(currentMembership, newMembership)));

            // The primary organization is written first and is keyed by the string id, not by the
            // number. It stays changed even if a later membership write throws.
            await _userRepository.UpdatePrimaryOrganization(memberUserId, primaryOrganizationId);
            await _organizationMembershipRepository.AddOrganizationMemberships(memberUserNumber, filteredMembershipsToAdd, initiatingUser.Id);
            await _organizationMembershipRepository.RemoveOrganizationMemberships(memberUserNumber, filteredMembershipsToRemove, initiatingUser.Id);
            await _organizationMembershipRepository.UpdateOrganizationMemberships(memberUserNumber, filteredMembershipsToUpdate, initiatingUser.Id);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "A problem occurred while setting the Organization Memberships");
            return new ServiceLayerResponse().AddInfo<Failure>("A problem occurred while setting the Organization Memberships");
        }

        return new ServiceLayerResponse();
    }

    /// <summary>
    /// Returns a fresh, empty typed response for callers to chain AddInfo or SetData on. Add,
    /// Update and Remove return it through their untyped ServiceLayerResponse result as well.
    /// </summary>
    private static ServiceLayerResponse<IEnumerable<OrganizationMembership>> NewResponse()
    {
        return new ServiceLayerResponse<IEnumerable<OrganizationMembership>>();
    }
}
