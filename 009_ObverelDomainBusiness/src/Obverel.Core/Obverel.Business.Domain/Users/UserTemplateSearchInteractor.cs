/*
 * Runs a paged user search limited to template records, reusing the base user search and
 * overriding only its paging hook. Both overloads end in one method: it looks up the initiating
 * user's context info, passes it to the repository's GetPaged with the filter, the permission
 * value and RecordType.Template, and then fills the response with the page items and paging
 * details.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Users
{
    public class UserTemplateSearchInteractor : UserSearchInteractor<UserFilter, UserSortOptions, User>, IUserTemplateSearchInteractor
    {
        /// <summary>
        /// Gives the initiating user's context info, which the repository query needs besides the
        /// filter.
        /// </summary>
        private readonly IContextUserInteractor _contextUserInteractor;

        public UserTemplateSearchInteractor(ILogger<UserTemplateSearchInteractor> logger, IValidator<UserFilter> filterValidator, IUserRepository userRepository, IApplicationParameterInteractor parameterInteractor, IClaimsAuthorizer claimsAuthorizer, IContextUserInteractor contextUserInteractor) : base(logger, filterValidator, userRepository, parameterInteractor, claimsAuthorizer)
        {
            _contextUserInteractor = contextUserInteractor;
        }

        protected override async Task<PagedServiceLayerResponse<User>> AddPagedUsersToResponse(UserFilter filter, Permission hasAnyPermissions, PagedServiceLayerResponse<User> response, string initiatingUserId)
        {
            // The lookup runs on every call before the repository query, because GetPaged takes
            // its result as an argument.
            var contextUserInfo = await _contextUserInteractor.GetContextUserInfo(initiatingUserId);
            var paged = await UserRepository.GetPaged(filter, hasAnyPermissions, contextUserInfo, RecordType.Template);
            // AddPagingInformation gets the repository's TotalItems along with the filter, so
            // paging reflects every matching record and not only the items on this page.
            return response.SetData(paged.Items.AsEnumerable()).AddPagingInformation(paged.TotalItems, filter);
        }

        /// <summary>
        /// The overload without a permission argument forwards default(Permission) to the overload
        /// above, so both take the same path.
        /// </summary>
        protected override async Task<PagedServiceLayerResponse<User>> AddPagedUsersToResponse(UserFilter filter, PagedServiceLayerResponse<User> response, string initiatingUserId) =>
            await AddPagedUsersToResponse(filter, default, response, initiatingUserId);
    }
}
