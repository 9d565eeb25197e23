/*
 * Adds paired notes that link closed duplicate issues to their parent issue. It reads the site URL
 * and the rich-text setting once, then builds two notes through the factory for each duplicate
 * number, one for the parent and one for the child. The notes are saved in a single repository
 * call. Any exception is logged and returned as a failure response instead of being thrown.
 */
using Obverel.Domain.Business.Issues.Close.Interfaces;
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Notes;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Close
{
    public class AddDuplicateIssueNotesInteractor : IAddDuplicateIssueNotesInteractor
    {
        private readonly ILogger<AddDuplicateIssueNotesInteractor> _logger;
        private readonly INoteRepository _noteRepository;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly IDuplicateNoteFactory _noteFactory;

        public AddDuplicateIssueNotesInteractor(
            ILogger<AddDuplicateIssueNotesInteractor> logger,
            INoteRepository noteRepository,
            IApplicationParameterInteractor applicationParameterInteractor,
            IDuplicateNoteFactory noteFactory)
        {
            _logger = logger;
            _noteRepository = noteRepository;
            _applicationParameterInteractor = applicationParameterInteractor;
            _noteFactory = noteFactory;
        }

        public async Task<ServiceLayerResponse> AddDuplicateNotes(
            CloseDuplicateIssues data,
            Dictionary<int, ViewIssue> issuesByNumber,
            IUserIds initiatingUser)
        {
            try
            {
                // Both parameters are read before the loop, so every note in the batch uses the
                // same URL and metadata setting.
                var siteUrl = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.URL);
                var allowNoteMetadata = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.EnableRichTextNotes);

                var notes = new List<Note>();

                // An empty duplicate list still reaches CreateMany, with an empty list.
                foreach (var childIssueNumber in data.DuplicateIssueNumbers)
                {
                    // A number missing from the dictionary leaves duplicateIssue null, so its
                    // subject and description become empty strings rather than failing.
                    issuesByNumber.TryGetValue(childIssueNumber, out var duplicateIssue);

                    var context = new DuplicateCloseNoteContext
                    {
                        ParentIssueNumber = data.ParentIssueNumber,
                        ChildIssueNumber = childIssueNumber,
                        InitiatingUserDisplayName = initiatingUser.Id,
                        Subject = duplicateIssue?.Subject ?? string.Empty,
                        Description = duplicateIssue?.Description ?? string.Empty
                    };

                    // Each duplicate adds a parent note then a child note, so three duplicates
                    // give six notes in the order parent, child, parent, child, parent, child.
                    notes.Add(_noteFactory.CreateParentNote(context, initiatingUser.Id, siteUrl, allowNoteMetadata));
                    notes.Add(_noteFactory.CreateChildNote(context, initiatingUser.Id, siteUrl, allowNoteMetadata));
                }

                // Saving happens only after the whole loop, so an exception while building any
                // note means no notes are stored.
                await _noteRepository.CreateMany(notes, initiatingUser.Id, true);

                return new ServiceLayerResponse();
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, "Error occurred while adding duplication notes on issues");
                // The caller gets a failure message in the response; on the success path the
                // response carries no added info.
                return new ServiceLayerResponse().AddInfo<Failure>("An error occurred while adding duplication notes on issues");
            }
        }
    }
}
