/*
 * Contract for the issue storage that message processing uses: saving issues and notes, applying
 * token updates, closing with sub-status rules, mapping attachments, access checks, child and
 * global issue lookups, and copying quick pick data to an issue.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface IIssueRepository
{
    Task<int> SaveIssue(NewIssue issue);

    Task<ExistingIssue?> GetExistingIssueByIssueId(int issueNbr);

    Task<int> SaveNoteForIssue(Note note, ExistingIssue issue, bool reopen);

    Task UpdateIssueWithTokenData(ExistingIssue issue, MessageToken.FieldsToUpdate fieldsToUpdate,
        string updatingUserId);

    Task CancelRemainingTasks(int issueNbr, string initiatingUserId);

    /// <summary>
    /// The cause id may be null, so an issue can be closed with no cause.
    /// </summary>
    Task Close(string initiatingUserId, int issueNbr, int? causeId);

    Task ApplyCloseSubstatusRules(string initiatingUserId, int issueNbr, int? subStatusId);

    /// <summary>
    /// The three flags say whether the assignment changed, whether the next action changed and
    /// whether a note was added, so the chosen rule can depend on each of them.
    /// </summary>
    Task<SubstatusRuleResult> GetApplicableSubstatusRule(string initiatingUserId, ExistingIssue issue,
        bool hasAssignmentChanged, bool hasNextActionChanged, bool withNote);

    Task ApplyUpdateIssueSubstatusRules(int issueNbr, int subStatusId, bool withNote);

    Task MapAttachmentToIssue(int issueNbr, string userId, Common.Attachment attachment);

    Task<IEnumerable<int>> GetChildIssueNumbers(int issueNbr);

    Task<bool> IsGlobalIssue(int issueNbr);

    Task<bool> DoesUserHaveAccessToIssue(string userId, int issueNbr);

    /// <summary>
    /// Narrower than DoesUserHaveAccessToIssue: it asks whether the distribution list is the only
    /// source of the user's access.
    /// </summary>
    Task<bool> DoesUserHaveAccessToIssueOnlyDueToDistributionList(string userId, int issueNbr);

    Task CopyQuickPickAttachmentsToIssue(int quickPickId, int issueNbr, string initiatingUserId);

    Task CopyQuickPickDistributionListToIssue(int quickPickId, int issueNbr);
}
