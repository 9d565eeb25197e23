/*
 * Searches the groups a quick note can be shared with by reusing the generic share-with group
 * search from ShareWithGroupSearchInteractor. The constructor forwards the authorization,
 * licensing, user, parameter, validator and logger dependencies to that base and keeps only the
 * quick note share repository for itself. GetPaged hands the filter and user to the base's
 * GetFilteredGroupList. The CallRepositoryGetPaged override supplies the quick-note-specific data
 * source as the repository's SearchGroups.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.QuickNote.Interfaces;
using Obverel.Domain.Business.ShareWith;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.QuickNote;
using Obverel.Domain.Models.ShareWith;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.QuickNote
{
    public class QuickNoteShareWithGroupSearchInteractor
        : ShareWithGroupSearchInteractor<QuickNoteShareWithGroupFilter, QuickNoteShareWithGroupSortOptions, QuickNoteShareWithGroup>,
            IQuickNoteShareWithGroupSearchInteractor
    {
        private readonly IQuickNoteShareRepository _quickNoteShareRepository;

        /// <summary>
        /// Set to true for quick note sharing. This opts the search in to groups of member
        /// organizations even when the user lacks user-admin permission.
        /// </summary>
        protected override bool CanSeeGroupsInMemberOrganizationsEvenWithoutUserAdminPermission => true;

        public QuickNoteShareWithGroupSearchInteractor(
            IClaimsAuthorizer claimsAuthorizer,
            IApplicationLicenseInteractor applicationLicenseInteractor,
            IUserRepository userRepository,
            IApplicationParameterInteractor applicationParameterInteractor,
            IValidator<QuickNoteShareWithGroupFilter> groupFilterValidator,
            ILogger<QuickNoteShareWithGroupSearchInteractor> logger,
            IQuickNoteShareRepository quickNoteShareRepository)
            : base(
                claimsAuthorizer, applicationLicenseInteractor, userRepository, applicationParameterInteractor, groupFilterValidator, logger)
        {
            _quickNoteShareRepository = quickNoteShareRepository;
        }

        public Task<PagedServiceLayerResponse<QuickNoteShareWithGroup>> GetPaged(QuickNoteShareWithGroupFilter filter, IUserIds initiatingUser)
            => GetFilteredGroupList(initiatingUser, filter);

        /// <summary>
        /// Passes the filter and the user id string straight to SearchGroups with no further
        /// checks; any filtering by permission lives in the base class flow.
        /// </summary>
        protected override Task<Paged<QuickNoteShareWithGroup>> CallRepositoryGetPaged(QuickNoteShareWithGroupFilter filter, string initiatingUserId) =>
            _quickNoteShareRepository.SearchGroups(filter, initiatingUserId);
    }
}
