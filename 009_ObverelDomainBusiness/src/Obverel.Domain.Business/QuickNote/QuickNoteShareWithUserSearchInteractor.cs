/*
 * Narrows the user search used when sharing a quick note to users in organizations the acting user
 * may view, and fetches one page of matching users through the quick note share repository. It
 * plugs into the generic share-with-user search base class through overrides. The logger,
 * validator, user repository, parameter interactor and authorizer are handed to the base class,
 * and this class supplies the membership list, the organization filter rewrite and the paged
 * query. The filter object is changed in place, so any caller holding it sees the narrowed
 * organization list.
 */
using System;

using FluentValidation;

using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.QuickNote.Interfaces;
using Obverel.Domain.Business.ShareWith;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.QuickNote;

using Microsoft.Extensions.Logging;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.QuickNote
{
  /// <summary>
  /// The Quick Note Share with User Search Interactor class.
  /// </summary>
  public class QuickNoteShareWithUserSearchInteractor :
    ShareWithUserSearchInteractor<
      QuickNoteShareWithUserFilter,
      QuickNoteShareWithUserSortOptions,
      QuickNoteShareWithUser>,
    IQuickNoteShareWithUserSearchInteractor
  {
    /// <summary>
    /// Used only for the paged user query; the user repository is reached through the base class's
    /// UserRepository property.
    /// </summary>
    private readonly IQuickNoteShareRepository _quickNoteShareRepository;

    /// <inheritdoc />
    protected override bool CanSeeUsersInMemberOrganizationsEvenWithoutUserAdminPermission => true;

    /// <summary>
    /// Initializes a new instance of the <see cref="QuickNoteShareWithUserSearchInteractor"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="filterValidator">The user filter validator.</param>
    /// <param name="userRepository">The user repository.</param>
    /// <param name="parameterInteractor">The application parameter interactor.</param>
    /// <param name="claimsAuthorizer">The claims authorizer.</param>
    /// <param name="quickNoteShareRepository">The quick note share repository.</param>
    public QuickNoteShareWithUserSearchInteractor(
      ILogger<QuickNoteShareWithUserSearchInteractor> logger,
      IValidator<QuickNoteShareWithUserFilter> filterValidator,
      IUserRepository userRepository,
      IApplicationParameterInteractor parameterInteractor,
      IClaimsAuthorizer claimsAuthorizer,
      IQuickNoteShareRepository quickNoteShareRepository
    ) : base(
      logger,
      filterValidator,
      userRepository,
      parameterInteractor,
      claimsAuthorizer
    ) {
      _quickNoteShareRepository = quickNoteShareRepository;
    }

    /// <inheritdoc />
    protected override async Task<PagedServiceLayerResponse<QuickNoteShareWithUser>> AddPagedUsersToResponse(
      QuickNoteShareWithUserFilter filter,
      Permission hasAnyPermissions,
      PagedServiceLayerResponse<QuickNoteShareWithUser> response,
      string initiatingUserId
    ) {
      // The repository receives the filter, the permission value as given and the initiating
      // user's id, and returns both the page of items and a total count across all pages.
      Paged<QuickNoteShareWithUser> users =
        await _quickNoteShareRepository.SearchUsers(filter, hasAnyPermissions, initiatingUserId);

      // TotalItems and the filter's paging settings let the response report paging alongside this
      // page's items.
      return response.SetData(users.Items).AddPagingInformation(users.TotalItems, filter);
    }

    /// <inheritdoc />
    protected override async Task<PagedServiceLayerResponse<QuickNoteShareWithUser>> AddPagedUsersToResponse(
      QuickNoteShareWithUserFilter filter,
      PagedServiceLayerResponse<QuickNoteShareWithUser> response,
      string initiatingUserId
    ) {
      // Forwards to the overload above with the Permission value 0, so both overloads run the same
      // repository query.
      return await AddPagedUsersToResponse(filter, 0, response, initiatingUserId);
    }

    /// <inheritdoc />
    protected override async Task<List<int>> GetOrganizationMembershipIds(int actingUserNumber) {
      // Only memberships whose CanViewUsers flag is set count; for example, membership 3 (can
      // view) and membership 5 (cannot) yield [3].
      return (
        await UserRepository.GetOrganizationMemberships(actingUserNumber))
        .Where((OrganizationMembership m) => m.CanViewUsers)
        .Select((membership) => membership.Id)
        .ToList();
    }

    /// <inheritdoc />
    protected override async Task<bool> IsFilterValidAfterTransformationRestrictingToVisibleUsers(
      Models.User.User actingUser,
      QuickNoteShareWithUserFilter filter
    ) {
      var usersOrganizationMemberships = await GetOrganizationMembershipIds(actingUser.UserNumber);

      // With no organization filter given, the search is bounded to every viewable membership id,
      // matched as Any.
      if (filter.PrimaryOrganizationId == null) {
        filter.PrimaryOrganizationId = new Models.Filters.FieldFilters.IntFilter {
          Type = Models.Filters.FieldFilters.IntMatchType.Any,
          Values = usersOrganizationMemberships
        };
      }
      else if (filter.PrimaryOrganizationId.Values.All(id => !usersOrganizationMemberships.Contains(id))) {
        // Rejected when none of the requested ids is viewable, which also holds for an empty
        // Values list, since All is true on an empty sequence.
        return false;
      }
      else {
        // Otherwise the caller's match type is replaced by Any and the ids are cut down to the
        // viewable ones: with viewable [3, 5] and requested [5, 7], Values becomes [5].
        filter.PrimaryOrganizationId.Type = Models.Filters.FieldFilters.IntMatchType.Any;
        filter.PrimaryOrganizationId.Values = filter.PrimaryOrganizationId.Values
          .Where(usersOrganizationMemberships.Contains).ToList();
      }

      return true;
    }

    /// <inheritdoc />
    protected override void PerformUnconditionalFilterModifications(QuickNoteShareWithUserFilter filter) { }
  }
}
