/*
 * Updates an existing group for a user and returns the reloaded group in a ServiceLayerResponse.
 * Update only wraps TryUpdate, logging any exception and answering with a Failure info. TryUpdate
 * checks the UpdateGroup claim, loads the current group, validates the request with that group
 * available to the validator, and only then writes and reloads.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Group;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Groups
{
    public class EditGroupInteractor : IEditGroupInteractor
    {
        private readonly ILogger<EditGroupInteractor> _logger;
        private readonly IClaimsAuthorizer _claimsAuthorizer;

        private readonly IValidator<UpdateGroup> _groupValidator;
        private readonly IGroupRepository _groupRepository;

        public EditGroupInteractor(
            ILogger<EditGroupInteractor> logger,
            IClaimsAuthorizer claimsAuthorizer,
            IValidator<UpdateGroup> groupValidator,
            IGroupRepository groupRepository)
        {
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
            _groupValidator = groupValidator;
            _groupRepository = groupRepository;
        }

        public async Task<ServiceLayerResponse<Group>> Update(UpdateGroup group, IUserIds initiatingUser)
        {
            try
            {
                return await TryUpdate(group, initiatingUser);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return new ServiceLayerResponse<Group>().AddInfo<Failure>(
                    $"A problem occurred when updating the group"
                );
            }
        }

        private async Task<ServiceLayerResponse<Group>> TryUpdate(UpdateGroup group, IUserIds initiatingUser)
        {
            // Authorization comes first, so an unauthorized caller learns nothing about whether
            // the group exists.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateGroup, initiatingUser))
            {
                return new ServiceLayerResponse<Group>()
                    .AddInfo<Unauthorized>(
                        "User is not authorized to update a group"
                    );
            }

            var response = new ServiceLayerResponse<Group>();

            var existingGroup = await _groupRepository.GetByIdAsync(group.GroupNumber);
            // A missing group ends the call with NotFound before validation, so the validator
            // never runs without an existing group in its context.
            if (existingGroup == null)
            {
                return response.AddInfo<NotFound>(
                    "Group not found"
                );
            }

            var validationContext = new ValidationContext<UpdateGroup>(group);
            // Stores the loaded group in the root context data so validator rules can compare the
            // request with the current values; any rule that reads it must use this exact key.
            validationContext.RootContextData["ExistingGroup"] = existingGroup;
            await response.AddValidationAsync(_groupValidator, validationContext);
            if (response.IsSuccess)
            {
                // The group is read again after Update, so Data reflects the repository rather
                // than the UpdateGroup input; a validation failure skips the write and leaves Data
                // unset.
                await _groupRepository.Update(group, initiatingUser.Id);
                response.Data = await _groupRepository.GetByIdAsync(group.GroupNumber);
            }

            return response;
        }
    }
}
