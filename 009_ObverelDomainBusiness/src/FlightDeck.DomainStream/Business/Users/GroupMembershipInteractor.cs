/*
 * Reads, adds and removes a user's group memberships, checking a claim through the entity
 * authorizer before any call to the user repository. A read first attaches validation of the
 * filter to the response chain. It then checks ViewUser against the filter's first user number and
 * returns one page of memberships with paging data. Adds and removes check EditUser on the target
 * user number; adds then validate the user number and groups together, while removes go straight
 * to the repository. Exceptions raised inside the try blocks are logged and returned as a Failure
 * response rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Filters;
using FluentValidation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Users
{
    public class GroupMembershipInteractor : IGroupMembershipInteractor
    {
        private readonly IUserRepository _userRepository;
        private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
        /// <summary>
        /// Checks the user number and group list of an add request before anything is written.
        /// </summary>
        private readonly IValidator<GroupMembershipAdd> _groupAddValidator;
        /// <summary>
        /// Checks the paging filter before the authorization check and the repository read run.
        /// </summary>
        private readonly IValidator<GroupMembershipFilter> _groupMembershipFilterValidator;
        private readonly ILogger<GroupMembershipInteractor> _logger;

        public GroupMembershipInteractor(IUserRepository userRepository, IEntityClaimsAuthorizer entityClaimsAuthorizer, IValidator<GroupMembershipAdd> groupAddValidator, ILogger<GroupMembershipInteractor> logger, IValidator<GroupMembershipFilter> groupMembershipFilterValidator)
        {
            _userRepository = userRepository;
            _entityClaimsAuthorizer = entityClaimsAuthorizer;
            _groupAddValidator = groupAddValidator;
            _logger = logger;
            _groupMembershipFilterValidator = groupMembershipFilterValidator;
        }

        public async Task<PagedServiceLayerResponse<GroupMembership>> GetGroupMembershipForUser(GroupMembershipFilter filter, IUserIds initiatingUser)
        {
            // The filter's validation result is attached to the response before the
            // authorization-and-lookup lambda is handed to OnSuccessAsync.
            return await new PagedServiceLayerResponse<GroupMembership>()
                .AddValidationAsync(_groupMembershipFilterValidator, filter)
                .OnSuccessAsync(async () =>
                {
                    // Only the first value of the filter's UserNumber is checked, so a filter
                    // naming users 5 and 9 is authorized against user 5; First() throws if the
                    // value set is empty.
                    if (!await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.ViewUser, filter.UserNumber.Values.First().ToString(), initiatingUser))
                    {
                        return new PagedServiceLayerResponse<GroupMembership>()
                            .AddInfo<Unauthorized>("User is not authorized to view group memberships for user");
                    }

                    try
                    {
                        var pagedGroupMemberships = await _userRepository.GetUsersGroups(filter);
                        // Items holds the current page only, while TotalItems is the full match
                        // count, so both are passed on with the filter to build the paging
                        // information.
                        return new PagedServiceLayerResponse<GroupMembership>()
                            .SetData(pagedGroupMemberships.Items)
                            .AddPagingInformation(pagedGroupMemberships.TotalItems, filter);
                    }
                    catch (Exception e)
                    {
                        // The exception goes to the log only; the caller receives the generic
                        // Failure message below.
                        _logger.Error("A problem occurred while retrieving the group memberships", e);
                        return new PagedServiceLayerResponse<GroupMembership>()
                            .AddInfo<Failure>("A problem occurred while retrieving the group memberships");
                    }
                });
        }

        public async Task<ServiceLayerResponse> AddGroups(int userNbr, ICollection<int> groups, IUserIds initiatingUser)
        {
            // Authorization runs before validation, so a caller without EditUser gets Unauthorized
            // even when the request itself is invalid.
            if (!await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.EditUser, userNbr.ToString(), initiatingUser))
            {
                // A generic response is built but returned through the non-generic
                // ServiceLayerResponse type, and no data is ever set on it.
                return new ServiceLayerResponse<IEnumerable<GroupMembership>>()
                       .AddInfo<Unauthorized>("User is not authorized to add group memberships for user");
            }

            try
            {
                // The user number and groups are wrapped in one GroupMembershipAdd so the
                // validator can check them together.
                var validationResult = await _groupAddValidator.ValidateAsync(new GroupMembershipAdd() { UserNumber = userNbr, Groups = groups });
                if (!validationResult.IsValid)
                {
                    // Each validation failure is converted into a response message, and the
                    // repository is not called.
                    return new ServiceLayerResponse<IEnumerable<GroupMembership>>()
                           .AddInfo(validationResult.ToValidationErrors());
                }
                // The initiating user's Id is passed along as the acting user for the write.
                await _userRepository.AddGroupMembership(userNbr, groups, initiatingUser.Id);
                // An empty response with no messages is the success result.
                return new ServiceLayerResponse<IEnumerable<GroupMembership>>();
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while adding the group memberships", e);
                return new ServiceLayerResponse<IEnumerable<GroupMembership>>()
                       .AddInfo<Failure>("A problem occurred while adding the group memberships");
            }
        }

        public async Task<ServiceLayerResponse> RemoveGroups(int userNbr, ICollection<int> groupsToRemove, IUserIds initiatingUser)
        {
            if (!await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.EditUser, userNbr.ToString(), initiatingUser))
            {
                return new ServiceLayerResponse<IEnumerable<GroupMembership>>()
                       .AddInfo<Unauthorized>("User is not authorized to remove group memberships for user");
            }

            try
            {
                // No validator runs for removals, so groupsToRemove reaches the repository as
                // given once authorization passes.
                await _userRepository.RemoveGroupMembership(userNbr, groupsToRemove, initiatingUser.Id);
                return new ServiceLayerResponse<IEnumerable<GroupMembership>>();
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while removing the group memberships", e);
                return new ServiceLayerResponse<IEnumerable<GroupMembership>>()
                       .AddInfo<Failure>("A problem occurred while removing the group memberships");
            }
        }
    }
}
