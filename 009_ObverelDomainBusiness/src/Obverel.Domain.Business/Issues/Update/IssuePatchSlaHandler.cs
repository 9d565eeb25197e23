/*
 * Recomputes an issue's SLA after a patch, but only when the patch touches a field the SLA depends
 * on. ApplySla checks the field updates first, then builds a single SLA request in editing mode
 * and hands it to the SLA interactor. Each SLA input comes from the matching field update when one
 * exists, and otherwise from the issue as it stood before the patch. The helpers find updates by
 * category and column pairs.
 */
using Obverel.Domain.Business.Issues.ServiceLevels.Interfaces;
using Obverel.Domain.Business.Issues.ServiceLevels.Models;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update;

public class IssuePatchSlaHandler : IIssuePatchSlaHandler
{
    private readonly IIssueSlaInteractor _issueSlaInteractor;
    private readonly IUserIdsFactory _userIdsFactory;

    public IssuePatchSlaHandler(IIssueSlaInteractor issueSlaInteractor, IUserIdsFactory userIdsFactory)
    {
        _issueSlaInteractor = issueSlaInteractor;
        _userIdsFactory = userIdsFactory;
    }

    /// <summary>
    /// A patch that changes nothing SLA-relevant returns without calling the interactor. Otherwise
    /// exactly one ProcessIssueSla call is made, carrying the merged state.
    /// </summary>
    public async Task ApplySla(int issueNumber, IList<FieldUpdate> fieldUpdates, ViewIssue issueBeforePatch)
    {
        if (!ShouldProcessSla(fieldUpdates))
        { return; }

        // Each input is merged separately, so a patch changing only the assignee still sends the
        // existing severity, submitter, first-call flag and response time.
        ProcessIssueSlaRequest request = new ProcessIssueSlaRequest
        {
            IssueIid = issueNumber,
            IsFirstCallResolution = GetFirstCallResolutionFromRequestOrIssue(fieldUpdates, issueBeforePatch),
            SeverityIid = GetSeverityFromRequestOrIssue(fieldUpdates, issueBeforePatch),
            Mode = IssueMode.Editing,
            Assignee = GetAssignedToFromRequestOrIssue(fieldUpdates, issueBeforePatch),
            Submitter = GetSubmitterFromRequestOrIssue(fieldUpdates, issueBeforePatch),
            ResponseTime = GetFirstResponseTimeFromRequestOrIssue(fieldUpdates, issueBeforePatch)
        };

        await _issueSlaInteractor.ProcessIssueSla(issueNumber, request);
    }

    private static bool ShouldProcessSla(IList<FieldUpdate> fieldUpdates)
    {
        // Severity, first-call resolution and first response time are matched under the TimeStamp
        // category, not Root. Any IssueRelationship update triggers processing whatever its
        // column, although no helper reads relationship data; the SLA is then rerun with the
        // merged values.
        return fieldUpdates.Any(x =>
            (x.Category == PatchCategory.Root && x.Column == PatchIssueColumn.AssignedToIid) ||
            (x.Category == PatchCategory.Root && x.Column == PatchIssueColumn.SubmittedByUserIid) ||
            (x.Category == PatchCategory.TimeStamp && x.Column == PatchIssueColumn.SeverityId) ||
            x.Category == PatchCategory.IssueRelationship ||
            (x.Category == PatchCategory.TimeStamp && x.Column == PatchIssueColumn.IsFirstCallResolution) ||
            (x.Category == PatchCategory.TimeStamp && x.Column == PatchIssueColumn.FirstResponseTime));
    }

    private IUserIds? GetAssignedToFromRequestOrIssue(IList<FieldUpdate> fieldUpdates, ViewIssue? issueBeforePatch)
    {
        // FirstOrDefault means that if a patch holds several assignee updates, only the first one
        // counts.
        FieldUpdate? assignedToUserIdUpdate = fieldUpdates.FirstOrDefault(x =>
            x.Category == PatchCategory.Root && x.Column == PatchIssueColumn.AssignedToIid);

        if (assignedToUserIdUpdate != null)
        {
            // An update value of 42 gives Create(42). A null value, or any value that is not a
            // boxed int, gives no assignee, so clearing the field clears it for the SLA too.
            return assignedToUserIdUpdate.Value is int userIid
                ? _userIdsFactory.Create(userIid)
                : null;
        }

        ReferencedEntityStringId? assignedToUser = issueBeforePatch?.AssignedToUser;
        // Falling back to the stored assignee needs both a numeric Iid and a non-blank Id, because
        // that Create overload takes both. If either is missing, the result is no assignee.
        if (assignedToUser == null ||
            assignedToUser.Iid == null ||
            string.IsNullOrWhiteSpace(assignedToUser.Id))
        {
            return null;
        }

        return _userIdsFactory.Create(
            assignedToUser.Id,
            assignedToUser.Iid.Value);
    }

    private IUserIds? GetSubmitterFromRequestOrIssue(IList<FieldUpdate> fieldUpdates, ViewIssue? issueBeforePatch)
    {
        FieldUpdate? submittedByUserIdUpdate = fieldUpdates.FirstOrDefault(x =>
            x.Category == PatchCategory.Root && x.Column == PatchIssueColumn.SubmittedByUserIid);

        if (submittedByUserIdUpdate != null)
        {
            // Same rule as the assignee: an int value builds user ids, and anything else,
            // including null, means no submitter.
            return submittedByUserIdUpdate.Value is int userIid
                ? _userIdsFactory.Create(userIid)
                : null;
        }

        ReferencedEntityStringId? submittedByUser = issueBeforePatch?.SubmittedByUser;
        // The stored submitter is used only when both its Iid and a non-blank Id are present.
        if (submittedByUser == null ||
            submittedByUser.Iid == null ||
            string.IsNullOrWhiteSpace(submittedByUser.Id))
        {
            return null;
        }

        return _userIdsFactory.Create(
            submittedByUser.Id,
            submittedByUser.Iid.Value);
    }

    private static int? GetSeverityFromRequestOrIssue(IList<FieldUpdate> fieldUpdates, ViewIssue? issueBeforePatch)
    {
        FieldUpdate? severityUpdate = fieldUpdates.FirstOrDefault(x =>
            x.Category == PatchCategory.TimeStamp && x.Column == PatchIssueColumn.SeverityId);

        if (severityUpdate != null)
        {
            // The value is unboxed as int?, so null passes through as no severity, while a boxed
            // value of another type throws InvalidCastException.
            return (int?)severityUpdate.Value;
        }

        return issueBeforePatch?.Severity?.Iid;
    }

    private static bool GetFirstCallResolutionFromRequestOrIssue(IList<FieldUpdate> fieldUpdates, ViewIssue? issueBeforePatch)
    {
        FieldUpdate? firstCallResolutionUpdate = fieldUpdates.FirstOrDefault(x =>
            x.Category == PatchCategory.TimeStamp && x.Column == PatchIssueColumn.IsFirstCallResolution);

        if (firstCallResolutionUpdate != null)
        {
            // The value must be a boxed bool for this unboxing to work. The null-forgiving
            // operator only silences the compiler warning.
            return (bool)firstCallResolutionUpdate.Value!;
        }

        // If there is no pre-patch issue, or its flag is null, the request is treated as not
        // first-call resolution.
        return issueBeforePatch?.IsFirstCallResolution ?? false;
    }

    private static System.DateTime? GetFirstResponseTimeFromRequestOrIssue(IList<FieldUpdate> fieldUpdates, ViewIssue? issueBeforePatch)
    {
        FieldUpdate? firstResponseTimeUpdate = fieldUpdates.FirstOrDefault(x =>
            x.Category == PatchCategory.TimeStamp && x.Column == PatchIssueColumn.FirstResponseTime);

        if (firstResponseTimeUpdate != null)
        {
            // As with severity, a null value clears the response time, and a value that is not a
            // DateTime throws on the cast.
            return (System.DateTime?)firstResponseTimeUpdate.Value;
        }

        return issueBeforePatch?.FirstResponseTime;
    }
}
