/*
 * Returns the notes of one issue as a service-layer response, running a fixed pipeline: the filter
 * is validated, READ access to the issue is checked, private notes are excluded for users without
 * that permission, and the remaining filter goes to the repository. Each stage can end the call
 * early with info on the response instead of data. Any exception becomes a Failure response after
 * logging. The issue label is resolved once when the instance is built and reused in messages.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Labels.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Notes;
using Obverel.Domain.Models.Translation;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Issues.Notes.Interfaces;

namespace Obverel.Domain.Business.Issues.Notes;

/// <summary>
/// Business interactor used for managing Notes
/// </summary>
public class NotesInteractor : INotesInteractor
{
    #region Private Fields

    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
    private readonly INoteRepository _noteRepository;
    private readonly IValidator<NoteFilter> _noteFilterValidator;
    private readonly ILogger<NotesInteractor> _logger;
    /// <summary>
    /// Display term for an issue, read from the label set at construction and used in user-facing
    /// messages.
    /// </summary>
    private readonly string _issueLabel;

    #endregion
    #region Constructor

    /// <summary>
    /// Note Interactor constructor
    /// </summary>
    public NotesInteractor(IEntityClaimsAuthorizer entityClaimsAuthorizer,
                            IApplicationLicenseInteractor applicationLicenseInteractor,
                            ILabelInteractor labelInteractor,
                            INoteRepository noteRepository,
                            IValidator<NoteFilter> noteFilterValidator,
                            ILogger<NotesInteractor> logger)
    {
        _entityClaimsAuthorizer = entityClaimsAuthorizer;
        _applicationLicenseInteractor = applicationLicenseInteractor;
        _noteRepository = noteRepository;
        _logger = logger;
        _noteFilterValidator = noteFilterValidator;

        // Labels are read here once, so each Get call can build its messages without another call
        // to the label interactor.
        var labels = labelInteractor.GetLabels();
        _issueLabel = labels[Globals.ApplicationParameter.SINGULAR_ISSUE_LABEL.ToString()];
    }

    #endregion

    /// <summary>
    /// Serializes a collection of notes for a given issue
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="initiatingUser"></param>
    /// <returns></returns>
    public async Task<ServiceLayerResponse<IEnumerable<GetNoteDto>>> Get(NoteFilter filter, IUserIds initiatingUser)
    {
        try
        {
            var response = new ServiceLayerResponse<IEnumerable<GetNoteDto>>();

            //validation
            await response.AddValidationAsync(_noteFilterValidator, filter, options =>
            {
                // Rules from both the "default" and "NotesGet" rule sets apply to the filter.
                options.IncludeRuleSets("default", "NotesGet");
            });

            // Validation failures return before authorization or any repository call, so an
            // invalid filter never reaches data access.
            if (!response.IsSuccess)
                return response;

            //authorization
            if (!await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.READ, filter.IssueNumber.ToString(), initiatingUser))
            {
                // The response carries Unauthorized info and no data, e.g. "User is unable to view
                // this Ticket." when the label is Ticket.
                return response.AddInfo<Unauthorized>($"User is unable to view this {_issueLabel}.");
            }

            //if user does not have permissions to view private notes, update filter criteria to include only notes that are not private
            if (!_applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, LicensingPermissions.UserPermissions.ISSUES_VIEW_PRIVATE_NOTES))
            {
                // This replaces any IsPrivate criterion the caller sent, on the caller's own
                // filter object: a request for private notes (IsTrue) from a user without the
                // permission becomes IsFalse and returns only public notes.
                filter.IsPrivate = new BooleanFilter()
                {
                    Type = BooleanMatchType.IsFalse
                };
            }

            //get notes
            var notes = await _noteRepository.Get(filter);

            //serialize data
            response.SetData(notes);

            return response;
        }
        catch (Exception ex)
        {
            // A new response is built here, so info added before the exception is not returned,
            // only a Failure carrying the exception message.
            LogAdapter.Error(_logger, "A problem occurred while retrieving notes.", ex);
            return new ServiceLayerResponse<IEnumerable<GetNoteDto>>()
                .AddInfo<Failure>(ex.Message);
        }
    }
}
