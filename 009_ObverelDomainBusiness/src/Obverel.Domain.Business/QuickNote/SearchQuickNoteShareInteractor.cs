/*
 * Runs a paged search over quick note shares after validating the filter and checking the user's
 * claims. ValidateRequest sets default paging from the PageListSize parameter and validates the
 * filter. When the full search claim is missing, it narrows the owner filter to the initiating
 * user, and then it requires either the full or the read-only-mine claim. The repository query
 * receives only the filter, so the owner restriction written into it is what ties results to the
 * user. Exceptions are logged and returned as a Failure response.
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
  /// The quick note share search interactor implementation class.
  /// </summary>
  public class SearchQuickNoteShareInteractor : ISearchQuickNoteShareInteractor
  {
    private readonly IQuickNoteShareRepository _quickNoteShareRepository;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ILogger<SearchQuickNoteShareInteractor> _logger;
    private readonly IValidator<QuickNoteShareFilter> _quickNoteShareFilterValidator;

    /// <summary>
    /// Initializes a new instance of the <see cref="SearchQuickNoteShareInteractor"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="quickNoteShareRepository">The quick note share repository.</param>
    /// <param name="parameterInteractor">The application parameter interactor.</param>
    /// <param name="claimsAuthorizer">The claims authorizer.</param>
    /// <param name="quickNoteShareFilterValidator">The quick note share filter validator.</param>
    public SearchQuickNoteShareInteractor(
      ILogger<SearchQuickNoteShareInteractor> logger,
      IQuickNoteShareRepository quickNoteShareRepository,
      IApplicationParameterInteractor parameterInteractor,
      IClaimsAuthorizer claimsAuthorizer,
      IValidator<QuickNoteShareFilter> quickNoteShareFilterValidator
    ) {
      // Construction fails with ArgumentNullException naming the first missing dependency, checked
      // in the order below.
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _quickNoteShareRepository = quickNoteShareRepository ?? throw new ArgumentNullException(nameof(quickNoteShareRepository));
      _parameterInteractor = parameterInteractor ?? throw new ArgumentNullException(nameof(parameterInteractor));
      _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
      _quickNoteShareFilterValidator = quickNoteShareFilterValidator ?? throw new ArgumentNullException(nameof(quickNoteShareFilterValidator));
    }

    /// <summary>
    /// Default paging is applied before the validator runs, so paging rules are checked against the
    /// filled-in values.
    /// </summary>
    private async Task<bool> ValidateQuickNoteShareFilter<T>(QuickNoteShareFilter filter, T response)
      where T : ServiceLayerResponse<IEnumerable<QuickNoteShareExisting>> {
      filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
      await response.AddValidationAsync(_quickNoteShareFilterValidator, filter);
      return response.IsSuccess;
    }

    private async Task<bool> ValidateRequest(
      QuickNoteShareFilter filter,
      IUserIds initiatingUser,
      PagedServiceLayerResponse<QuickNoteShareExisting> response
    ) {
      // A validation failure stops here, before any claim is checked.
      if (await ValidateQuickNoteShareFilter(filter, response) == false) { return false; }
      // Unlike the quick note search, the owner filter is written before the authorization check,
      // so a rejected request still has its filter changed.
      await SetQuickNoteOwnerIdFilterIfLimitToOwn(filter, initiatingUser);
      // Either claim suffices; with neither, an Unauthorized info is added and the search is
      // skipped.
      if (await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchQuickNotesFull, initiatingUser) == false
        && await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchQuickNotesReadOnlyMine, initiatingUser) == false) {
        response.AddInfo<Unauthorized>("You are not authorized to access Quick Note Shares");
        return false;
      }
      return true;
    }

    private async Task SetQuickNoteOwnerIdFilterIfLimitToOwn(
      QuickNoteShareFilter filter,
      IUserIds initiatingUser
    ) {
      // Without the full claim, any owner filter supplied by the caller is replaced by an In match
      // on the initiating user's id alone; for example, a request for owners A and B made by user
      // C becomes owners [C].
      if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchQuickNotesFull, initiatingUser)) {
        filter.QuickNoteOwnerId = new StringFilter {
          Type = StringMatchType.In,
          Values = new List<string> { initiatingUser.Id }
        };
      }
    }

    /// <inheritdoc />
    public async Task<PagedServiceLayerResponse<QuickNoteShareExisting>> Search(
      QuickNoteShareFilter filter,
      IUserIds initiatingUser
    ) {
      try {
        // Empty initial data keeps a rejected or unauthorized request returning an empty list.
        var response = new PagedServiceLayerResponse<QuickNoteShareExisting>().SetData(new List<QuickNoteShareExisting>().AsEnumerable());

        if (await ValidateRequest(filter, initiatingUser, response) == false) { return response; }

        // No user id is passed here; the owner restriction, if any, travels inside the filter.
        var foundItems = await _quickNoteShareRepository.Search(filter);

        return response.SetData(foundItems.Items.AsEnumerable())
          .AddPagingInformation(foundItems.TotalItems, filter);
      }
      catch (Exception exception) {
        LogAdapter.Error(_logger, exception.Message, exception);

        // The failure response is new and carries no data or paging from the earlier response.
        return new PagedServiceLayerResponse<QuickNoteShareExisting>()
          .AddInfo<Failure>("Something went wrong trying to access Quick Notes Shares.");
      }
    }
  }
}
