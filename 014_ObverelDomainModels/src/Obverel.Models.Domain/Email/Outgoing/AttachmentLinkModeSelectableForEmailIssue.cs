/*
 * Selection levels numbered 0 to 2; Never is 0 and the default.
 */
namespace Obverel.Domain.Models.Email.Outgoing
{
    public enum AttachmentLinkModeSelectableForEmailIssue: int
    {
        Never = 0,
        OnlyAgent = 1,
        AnyUser = 2,
    }
}
