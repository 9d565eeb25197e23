/*
 * Serves group reads on top of the generic group search base class. The base class receives the
 * shared authorizer, license, user, parameter, validator and logger dependencies. GetAllGroups
 * delegates to the base's filtered listing, and GetGroup wraps a lookup by id; both turn
 * exceptions into a Failure response. The CallRepositoryGetPaged override supplies the repository
 * paging query for the base search, while the name search with exclusions passes straight through
 * to the repository.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Group;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Groups
{
    public class GroupInteractor : GroupSearchInteractor<GroupFilter, GroupSortOptions, Models.Group.Group>, IGroupInteractor
    {
        readonly IGroupRepository _groupRepository;
        readonly ILogger<GroupInteractor> _logger;

        public GroupInteractor(IClaimsAuthorizer claimsAuthorizer,
                            IGroupRepository groupRepository,
                            IApplicationLicenseInteractor applicationLicenseInteractor,
                            IUserRepository userRepository,
                            IApplicationParameterInteractor applicationParameterInteractor,
                            IValidator<GroupFilter> groupFilterValidator,
                            ILogger<GroupInteractor> logger) : base(claimsAuthorizer, applicationLicenseInteractor, userRepository, applicationParameterInteractor, groupFilterValidator, logger)
        {
            // Only the group repository is null-checked here; the logger is also passed to the
            // base constructor.
            _groupRepository = groupRepository ?? throw new ArgumentNullException(nameof(groupRepository));
            _logger = logger;
        }

        public async Task<PagedServiceLayerResponse<Models.Group.Group>> GetAllGroups(IUserIds user, GroupFilter filter)
        {
            try
            {
                return await GetFilteredGroupList(user, filter);
            }
            catch (Exception ex)
            {
                // The exception message is logged, while callers only see a generic Failure
                // message.
                LogAdapter.Error(_logger, ex.Message, ex);
                return new PagedServiceLayerResponse<Models.Group.Group>().AddInfo<Failure>("An unrecoverable error was encountered.");
            }
        }

        public async Task<ServiceLayerResponse<Models.Group.Group>> GetGroup(string groupId)
        {
            var response = new ServiceLayerResponse<Models.Group.Group>();
            try
            {
                var group = await _groupRepository.GetByIdAsync(groupId);
                // Whatever GetByIdAsync returns is set as the data directly; unlike the membership
                // lookup, there is no existence check or authorization step.
                return response.SetData(group);
            }
            catch (Exception ex)
            {
                LogAdapter.Error(_logger, ex.Message, ex);
                return response.AddInfo<Failure>("An unrecoverable error was encountered.");
            }
        }

        public Task<FilteredGroupIdsAndNamesWithUnfilteredTotal> GetFilteredGroupsIdAndNameWithExclusions(string partialGroupName, IEnumerable<string> groupIdsToExclude)
        {
            // There is no try/catch here, so repository exceptions reach the caller instead of
            // becoming a Failure response.
            return _groupRepository.GetFilteredGroupsIdAndNameWithExclusions(partialGroupName, groupIdsToExclude);
        }

        protected override Task<Paged<Models.Group.Group>> CallRepositoryGetPaged(GroupFilter filter, string initiatingUserId)
        {
            // Ignores initiatingUserId and pages using the filter alone.
            return _groupRepository.GetPaged(filter);
        }
    }
}
