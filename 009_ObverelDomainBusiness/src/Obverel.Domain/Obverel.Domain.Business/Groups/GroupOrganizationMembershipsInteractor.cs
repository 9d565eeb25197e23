/*
 * Adds, updates and removes a group's organization memberships, each through the same guarded
 * sequence: claim authorization, a check that the group exists, FluentValidation of a request
 * wrapper, and then a repository write attributed to the initiating user. Each outcome is reported
 * as typed info on a fresh response object (NotFound, Unauthorized, validation errors or Failure)
 * rather than as a thrown exception. Exceptions raised by the authorizer, the repositories or the
 * validators are caught, logged and turned into a Failure response, so they do not reach callers.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Groups
{
    /// <summary>
    /// All three operations require the same claim, GroupManageOrganizationMemberships, and differ
    /// only in which validator and repository method they use.
    /// </summary>
    public class GroupOrganizationMembershipsInteractor : IGroupOrganizationMembershipsInteractor
    {
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IGroupOrganizationMembershipRepository _organizationMembershipRepository;
        private readonly IGroupRepository _groupRepository;
        private readonly ILogger<GroupOrganizationMembershipsInteractor> _logger;
        private readonly IValidator<GroupOrganizationMembershipAdd> _addValidator;
        private readonly IValidator<GroupOrganizationMembershipUpdate> _updateValidator;
        private readonly IValidator<GroupOrganizationMembershipRemove> _removeValidator;

        public GroupOrganizationMembershipsInteractor(
            IClaimsAuthorizer claimsAuthorizer,
            ILogger<GroupOrganizationMembershipsInteractor> logger,
            IValidator<GroupOrganizationMembershipAdd> addValidator,
            IValidator<GroupOrganizationMembershipUpdate> updateValidator,
            IValidator<GroupOrganizationMembershipRemove> removeValidator,
            IGroupOrganizationMembershipRepository organizationMembershipRepository,
            IGroupRepository groupRepository
        )
        {
            // Only the authorizer and logger are null-checked here. The other dependencies are
            // stored as given, so a null one shows up only on first use, inside a try block, where
            // it becomes a Failure response.
            _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            _addValidator = addValidator;
            _updateValidator = updateValidator;
            _removeValidator = removeValidator;
            _organizationMembershipRepository = organizationMembershipRepository;
            _groupRepository = groupRepository;
        }

        /// <summary>
        /// Adds memberships to the group identified by memberGroupNumber; initiatingUser is both
        /// checked for the claim and recorded as the actor of the write.
        /// </summary>
        public async Task<ServiceLayerResponse> Add(
            int memberGroupNumber,
            IEnumerable<OrganizationMembership> memberships,
            IUserIds initiatingUser
        )
        {
            try
            {
                // Authorization runs before the existence check, so an unauthorized caller gets
                // Unauthorized even for a group number that does not exist.
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.GroupManageOrganizationMemberships,
                    initiatingUser);

                if (isAuthorized)
                {
                    var doesMemberGroupExist = await _groupRepository.DoesExist(memberGroupNumber);

                    // For example, Add(42, ...) by an authorized user when group 42 is missing
                    // returns NotFound with "Group (42) not found"; neither the validator nor the
                    // repository is called.
                    if (!doesMemberGroupExist)
                        return NewResponse().AddInfo<NotFound>($"Group ({memberGroupNumber}) not found");

                    // The group number and memberships are wrapped into one request object so the
                    // validator can check them together.
                    var validationResult = await _addValidator.ValidateAsync(new GroupOrganizationMembershipAdd { GroupNumber = memberGroupNumber, Memberships = memberships });

                    if (validationResult.IsValid)
                    {
                        // Only the user's Id is passed on; the repository receives no other
                        // identity details.
                        await _organizationMembershipRepository.AddOrganizationMemberships(
                            memberGroupNumber,
                            memberships,
                            initiatingUser.Id
                        );

                        // Success is signalled by a response that carries no info entries.
                        return NewResponse();
                    }

                    // Validation failures are converted into response info and nothing is written
                    // to the repository.
                    return NewResponse().AddInfo(validationResult.ToValidationErrors());
                }

                return NewResponse().AddInfo<Unauthorized>("User is not authorized to add organization memberships");
            }
            catch (Exception e)
            {
                // The full exception goes only to the log; the caller receives a generic message.
                _logger.LogError(e, "A problem occurred while adding the Organization Memberships");
                return NewResponse().AddInfo<Failure>("A problem occurred while adding the Organization Memberships");
            }
        }

        /// <summary>
        /// Same sequence as Add, but validates a GroupOrganizationMembershipUpdate and calls
        /// UpdateOrganizationMemberships.
        /// </summary>
        public async Task<ServiceLayerResponse> Update(
            int memberGroupNumber,
            IEnumerable<OrganizationMembership> memberships,
            IUserIds initiatingUser
        )
        {
            try
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.GroupManageOrganizationMemberships,
                    initiatingUser);

                if (isAuthorized)
                {
                    var doesMemberGroupExist = await _groupRepository.DoesExist(memberGroupNumber);

                    if (!doesMemberGroupExist)
                        return NewResponse().AddInfo<NotFound>($"Group ({memberGroupNumber}) not found");

                    // The update validator runs only after the group is known to exist, so its
                    // rules can assume that.
                    var validationResult = await _updateValidator.ValidateAsync(new GroupOrganizationMembershipUpdate{ GroupNumber = memberGroupNumber, Memberships = memberships });

                    if (validationResult.IsValid)
                    {
                        await _organizationMembershipRepository.UpdateOrganizationMemberships(
                            memberGroupNumber,
                            memberships,
                            initiatingUser.Id
                        );

                        return NewResponse();
                    }

                    // An invalid update leaves the stored memberships untouched.
                    return NewResponse().AddInfo(validationResult.ToValidationErrors());
                }

                return NewResponse().AddInfo<Unauthorized>("User is not authorized to update organization memberships");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "A problem occurred while updating the Organization Memberships");
                return NewResponse().AddInfo<Failure>("A problem occurred while updating the Organization Memberships");
            }
        }

        /// <summary>
        /// Same sequence as Add, but validates a GroupOrganizationMembershipRemove and calls
        /// RemoveOrganizationMemberships for the listed memberships.
        /// </summary>
        public async Task<ServiceLayerResponse> Remove(
            int memberGroupNumber,
            IEnumerable<OrganizationMembership> memberships,
            IUserIds initiatingUser
        )
        {
            try
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.GroupManageOrganizationMemberships,
                    initiatingUser);

                if (isAuthorized)
                {
                    var doesMemberGroupExist = await _groupRepository.DoesExist(memberGroupNumber);

                    if (!doesMemberGroupExist)
                        return NewResponse().AddInfo<NotFound>($"Group ({memberGroupNumber}) not found");

                    var validationResult = await _removeValidator.ValidateAsync(new GroupOrganizationMembershipRemove{ GroupNumber = memberGroupNumber, Memberships = memberships });

                    if (validationResult.IsValid)
                    {
                        // The removal is attributed to initiatingUser.Id, just as additions and
                        // updates are.
                        await _organizationMembershipRepository.RemoveOrganizationMemberships(
                            memberGroupNumber,
                            memberships,
                            initiatingUser.Id
                        );

                        return NewResponse();
                    }

                    return NewResponse().AddInfo(validationResult.ToValidationErrors());
                }

                // The Unauthorized message names the specific operation, which is the only
                // difference between the three denial paths.
                return NewResponse().AddInfo<Unauthorized>("User is not authorized to remove organization memberships");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "A problem occurred while removing the Organization Memberships");
                return NewResponse().AddInfo<Failure>("A problem occurred while removing the Organization Memberships");
            }
        }

        /// <summary>
        /// Returns a new instance on every call, so info added in one call never carries into
        /// another. The paged type is returned where a ServiceLayerResponse is expected, and no
        /// items are placed in it.
        /// </summary>
        private PagedServiceLayerResponse<OrganizationMembership> NewResponse()
        {
            return new PagedServiceLayerResponse<OrganizationMembership>();
        }
    }
}
