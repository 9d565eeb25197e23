/*
 * Creates a group for a user and returns the stored group in a ServiceLayerResponse. Add is the
 * public entry and only wraps TryAdd, turning any thrown exception into a logged Failure response.
 * TryAdd works in a fixed order: claim check, then validation of the AddGroup, then creation and a
 * reload of the new group, so nothing is written unless both checks pass.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Business.Users.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Groups
{
    public class AddGroupInteractor : IAddGroupInteractor
    {
        private readonly ILogger<AddGroupInteractor> _logger;
        private readonly IClaimsAuthorizer _claimsAuthorizer;

        private readonly IValidator<AddGroup> _groupValidator;
        private readonly IGroupRepository _groupRepository;

        public AddGroupInteractor(
            ILogger<AddGroupInteractor> logger,
            IClaimsAuthorizer claimsAuthorizer,
            IValidator<AddGroup> groupValidator,
            IGroupRepository groupRepository)
        {
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
            _groupValidator = groupValidator;
            _groupRepository = groupRepository;
        }

        /// <summary>
        /// Exceptions from TryAdd don't reach the caller: the detail goes only to the log, and the
        /// returned Failure message stays generic.
        /// </summary>
        public async Task<ServiceLayerResponse<Group>> Add(AddGroup group, IUserIds initiatingUser)
        {
            try
            {
                return await TryAdd(group, initiatingUser);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return new ServiceLayerResponse<Group>().AddInfo<Failure>(
                    $"A problem occurred when creating the group"
                );
            }
        }

        private async Task<ServiceLayerResponse<Group>> TryAdd(AddGroup group, IUserIds initiatingUser)
        {
            // An unauthorized caller gets an Unauthorized info and the method returns before
            // validation or any repository call.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.CreateGroup, initiatingUser))
            {
                return new ServiceLayerResponse<Group>()
                    .AddInfo<Unauthorized>(
                        "User is not authorized to create a Group"
                    );
            }

            var response = new ServiceLayerResponse<Group>();

            await response.AddValidationAsync(_groupValidator, group);
            if (response.IsSuccess)
            {
                // Create returns the new group's number, which is used to read the group back, so
                // Data holds what the repository returns rather than the input AddGroup; after a
                // validation failure Data stays unset.
                var groupNbr = await _groupRepository.Create(group, initiatingUser.Id);
                response.Data = await _groupRepository.GetByIdAsync(groupNbr);
            }

            return response;
        }
    }
}
