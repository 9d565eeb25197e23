/*
 * Decides whether a patch to an issue should cascade to other issues, and if so builds a cascade
 * request from the patched fields. ApplyGlobalIssueCascade first checks an application parameter
 * and asks the global issues repository whether this issue should be processed. Only then does it
 * load the global issue settings. CreateRequest keeps only the field updates whose on-change
 * setting is enabled, and the result is passed to the cascade interactor along with the initiating
 * user.
 */
using Obverel.Domain.Business.Issues.GlobalIssues.Interfaces;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.GlobalIssues.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.GlobalIssues;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Notes;
using Obverel.Domain.Common.Globals;

namespace Obverel.Domain.Business.Issues.Update;

public class IssuePatchGlobalCascadeHandler : IIssuePatchGlobalCascadeHandler
{
    private readonly IGlobalIssueCascadeInteractor _globalIssueCascadeInteractor;
    private readonly IGlobalIssuesRepository _globalIssuesRepository;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;

    public IssuePatchGlobalCascadeHandler(
        IGlobalIssueCascadeInteractor globalIssueCascadeInteractor,
        IGlobalIssuesRepository globalIssuesRepository,
        IApplicationParameterInteractor applicationParameterInteractor)
    {
        _globalIssueCascadeInteractor = globalIssueCascadeInteractor;
        _globalIssuesRepository = globalIssuesRepository;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    public async Task ApplyGlobalIssueCascade(
        int issueNumber,
        IList<FieldUpdate> fieldUpdates,
        IUserIds initiatingUser)
    {
        // A missing parameter reads as false, so the cascade stays off unless the parameter is
        // set.
        var isGlobalIssueMode = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
            Globals.ApplicationParameter.GoAgent4Active, false);

        // Because of short-circuit evaluation, the repository is queried only when the parameter
        // is true.
        if (!isGlobalIssueMode || !await _globalIssuesRepository.ShouldProcessGlobalIssue(issueNumber))
        {
            return;
        }

        // Settings are loaded only after both checks pass, so a skipped cascade costs no settings
        // lookup.
        var globalIssueSettings = await _globalIssuesRepository.GetGlobalIssueSettings();
        await _globalIssueCascadeInteractor.CascadeOnChange(
            CreateRequest(issueNumber, fieldUpdates, globalIssueSettings, initiatingUser), initiatingUser);
    }

    private GlobalIssueCascadeRequest CreateRequest(
        int issueNumber,
        IList<FieldUpdate> fieldUpdates,
        GlobalIssueSettings settings,
        IUserIds initiatingUser)
    {
        // The request starts with just the issue number. Each field below is set only when its
        // setting is on and the patch touches that column; every other field keeps its default.
        var request = new GlobalIssueCascadeRequest
        {
            GlobalIssueNumber = issueNumber
        };

        // An issue type change carries all four subtypes. If the patch has an IssueTypeId update
        // but no SubType2Iid update, SubType2Iid is still sent as an Optional holding null.
        if (settings.OnChange.IssueType &&
            fieldUpdates.Any(x => x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.IssueTypeId))
        {
            // Single throws if the patch holds two IssueTypeId updates, and the cast throws if the
            // value is null or is not a boxed int.
            request.IssueTypeIid = new Optional<int>((int)fieldUpdates.Single(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.IssueTypeId).Value!);
            // With as int?, a value of any other type, such as a long, becomes null instead of
            // throwing.
            request.SubType1Iid = new Optional<int?>(fieldUpdates.SingleOrDefault(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.SubType1Iid)?.Value as int?);
            request.SubType2Iid = new Optional<int?>(fieldUpdates.SingleOrDefault(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.SubType2Iid)?.Value as int?);
            request.SubType3Iid = new Optional<int?>(fieldUpdates.SingleOrDefault(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.SubType3Iid)?.Value as int?);
            request.SubType4Iid = new Optional<int?>(fieldUpdates.SingleOrDefault(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.SubType4Iid)?.Value as int?);
        }

        if (settings.OnChange.AssignedTo && fieldUpdates.Any(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.AssignedToIid))
        {
            // SingleOrDefault throws if the column appears twice. A patch that clears the column
            // still produces an Optional holding null.
            request.AssignedToIid = new Optional<int?>(fieldUpdates.SingleOrDefault(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.AssignedToIid)?.Value as int?);
        }

        if (settings.OnChange.NextAction && fieldUpdates.Any(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.NextActionedToIid))
        {
            request.NextActionIid = new Optional<int?>(fieldUpdates.SingleOrDefault(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.NextActionedToIid)?.Value as int?);
        }

        if (settings.OnChange.Priority && fieldUpdates.Any(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.PriorityId))
        {
            request.PriorityIid = new Optional<int?>(fieldUpdates.SingleOrDefault(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.PriorityId)?.Value as int?);
        }

        if (settings.OnChange.Substatus && fieldUpdates.Any(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.SubstatusId))
        {
            request.SubstatusIid = new Optional<int?>(fieldUpdates.SingleOrDefault(x =>
                x.Category == PatchCategory.Issue && x.Column == PatchIssueColumn.SubstatusId)?.Value as int?);
        }

        // The note is built from the single Note-category update, whatever its column. More than
        // one Note update makes SingleOrDefault throw.
        if (settings.OnChange.AddNote && fieldUpdates.Any(x => x.Category == PatchCategory.Note))
        {
            // Whether the note is rich text comes from the formatting parameter at cascade time,
            // not from the patch itself.
            var isNoteRichText = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                Globals.ApplicationParameter.AllowIssueNoteFormatting, false);
            // A null note value becomes an empty string, so the note is still created.
            var noteText = fieldUpdates.SingleOrDefault(x => x.Category == PatchCategory.Note)?.Value?.ToString() ??
                           string.Empty;
            // The note is stamped with local time from DateTime.Now and credited to the initiating
            // user. It is neither private nor a description.
            var note = new Note
            {
                NoteText = noteText,
                IssueNumber = issueNumber,
                CreatedBy = initiatingUser.Id,
                CreatedDate = DateTime.Now,
                IsDescription = false,
                IsRichText = isNoteRichText,
                IsPrivate = false
            };
            request.Note = new Optional<Note>(note);
        }

        // Returns the request with only the enabled, patched fields filled in.
        return request;
    }
}
