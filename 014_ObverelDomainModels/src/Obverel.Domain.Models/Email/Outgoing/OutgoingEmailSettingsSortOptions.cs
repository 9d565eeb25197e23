/*
 * Sortable columns numbered implicitly from 0 in declaration order, so inserting or reordering
 * members shifts every later number wherever these are stored or sent as integers.
 */
namespace Obverel.Domain.Models.Email.Outgoing
{
    public enum OutgoingEmailSettingsSortOptions
    {
        Id,
        Server,
        UserId,
        PasswordId,
        SenderEmailAddress,
        SenderFromName,
        SenderIdentifierType,
        Port,
        IsTlsEnabled,
        IsActive,
        ServerType,
        OAuthProviderId,
        Office365ApplicationId,
        DaysToRetainAfterProcessed,
        AttachmentLinkMode,
        DaysAttachmentsRemainUnauthenticated,
        UnauthenticatedAttachmentStartDate,
        AttachmentLinkModeSelectableForEmailIssue,
        ModifiedBy,
    }
}
