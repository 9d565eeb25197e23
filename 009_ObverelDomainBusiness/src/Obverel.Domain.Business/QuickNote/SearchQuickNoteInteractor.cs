/*
 * Runs a paged quick note search for a user after rewriting the filter to match that user's
 * claims. Search first forces the note type filter and default paging in UpdateFilter.
 * ValidateRequest then validates the filter, requires the full or read-only-mine search claim,
 * and, without the full claim, sets the IsMineOrSharedWithMe filter. Only then is the repository
 * queried with the filter and the user's id. An exception inside the search is logged and returned
 * as a Failure response instead of propagating.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.QuickNote.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.QuickNote;

using FluentValidation;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.QuickNote
{
  /// <summary>
  /// The quick note search interactor implementation class.
  /// </summary>
  public class SearchQuickNoteInteractor : ISearchQuickNoteInteractor
  {
    private readonly IQuickNoteRepository _quickNoteRepository;
    private readonly IUserRepository _userRepository;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ILogger<SearchQuickNoteInteractor> _logger;
    private readonly IValidator<QuickNoteFilter> _quickNoteFilterValidator;

    /// <summary>
    /// Initializes a new instance of the <see cref="SearchQuickNoteInteractor"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="quickNoteRepository">The quick note repository.</param>
    /// <param name="userRepository">The user repository</param>
    /// <param name="parameterInteractor">The application parameter interactor.</param>
    /// <param name="claimsAuthorizer">The claims authorizer.</param>
    /// <param name="quickNoteFilterValidator">The quick note filter validator.</param>
    public SearchQuickNoteInteractor(
      ILogger<SearchQuickNoteInteractor> logger,
      IQuickNoteRepository quickNoteRepository,
      IUserRepository userRepository,
      IApplicationParameterInteractor parameterInteractor,
      IClaimsAuthorizer claimsAuthorizer,
      IValidator<QuickNoteFilter> quickNoteFilterValidator
    ) {
      // Each dependency is checked here, so a missing registration fails at construction rather
      // than during a search.
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _quickNoteRepository = quickNoteRepository ?? throw new ArgumentNullException(nameof(quickNoteRepository));
      _userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
      _parameterInteractor = parameterInteractor ?? throw new ArgumentNullException(nameof(parameterInteractor));
      _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
      _quickNoteFilterValidator = quickNoteFilterValidator ?? throw new ArgumentNullException(nameof(quickNoteFilterValidator));
    }

    /// <summary>
    /// Generic over the response type so the paged response can be passed in; the result is the
    /// response's IsSuccess after the validator's results have been added to it.
    /// </summary>
    private async Task<bool> ValidateQuickNoteFilter<T>(QuickNoteFilter filter, T response)
      where T : ServiceLayerResponse<IEnumerable<QuickNoteExisting>> {
      await response.AddValidationAsync(_quickNoteFilterValidator, filter);
      return response.IsSuccess;
    }

    private async Task<bool> ValidateRequest(
      QuickNoteFilter filter,
      IUserIds initiatingUser,
      PagedServiceLayerResponse<QuickNoteExisting> response
    ) {
      // Validation runs before the claim checks, so an invalid filter is reported as a validation
      // failure even for a user who lacks both claims.
      if (await ValidateQuickNoteFilter(filter, response) == false) { return false; }
      // The user needs at least one of the two search claims; the read-only-mine claim is only
      // queried when the full claim is missing.
      if (await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchQuickNotesFull, initiatingUser) == false
        && await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchQuickNotesReadOnlyMine, initiatingUser) == false) {
        response.AddInfo<Unauthorized>("You are not authorized to access Quick Notes");
        return false;
      }
      // Reached only for authorized users, so the filter is narrowed after access is confirmed.
      await SetIsMineOrSharedWithMeFilterIfLimitedToOwn(filter, initiatingUser);
      return true;
    }

    private async Task SetIsMineOrSharedWithMeFilterIfLimitedToOwn(
      QuickNoteFilter filter,
      IUserIds initiatingUser
    ) {
      // The full claim is asked for again here; without it, the caller's IsMineOrSharedWithMe
      // filter is replaced by an In match, whatever it held before.
      if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchQuickNotesFull, initiatingUser)) {
        filter.IsMineOrSharedWithMe = new BooleanFilter { Type = BooleanMatchType.In };
      }
    }

    private async Task<QuickNoteFilter> UpdateFilter(
      QuickNoteFilter filter,
      IUserIds initiatingUser
    ) {
      // Without the set-filter-type claim, any requested type filter is overwritten so that only
      // NoQuickNoteType matches.
      if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchQuickNotesSetFilterType, initiatingUser)) {
        filter.Type = new StringFilter {
          Type = StringMatchType.In,
          Values = [QuickNoteType.NoQuickNoteType.ToString()]
        };
      }
      // Passes the PageListSize application parameter as the default page size.
      filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

      return filter;
    }

    /// <inheritdoc />
    public async Task<PagedServiceLayerResponse<QuickNoteExisting>> Search(
      QuickNoteFilter filter,
      IUserIds initiatingUser
    ) {
      try {
        // The filter is rewritten before validation, so the validator sees the forced type and
        // paging values.
        filter = await UpdateFilter(filter, initiatingUser);
        // Starting with an empty list means a rejected request still returns empty data rather
        // than none.
        var response = new PagedServiceLayerResponse<QuickNoteExisting>().SetData(new List<QuickNoteExisting>().AsEnumerable());

        if (await ValidateRequest(filter, initiatingUser, response) == false) { return response; }

        // The repository receives the rewritten filter together with the initiating user's id.
        var foundItems = await _quickNoteRepository.Search(
          filter,
          initiatingUser.Id
        );

        return response.SetData(foundItems.Items.AsEnumerable())
          .AddPagingInformation(foundItems.TotalItems, filter);
      }
      catch (Exception exception) {
        LogAdapter.Error(_logger, exception.Message, exception);

        // A new response is built here, so nothing set on the earlier response survives into the
        // failure result.
        return new PagedServiceLayerResponse<QuickNoteExisting>()
          .AddInfo<Failure>("Something went wrong trying to access Quick Notes.");
      }
    }
  }
}
