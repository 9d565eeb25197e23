/*
 * Attachment link modes; PlainText is 0 and the default.
 */
namespace Obverel.Domain.Models.Email.Outgoing
{
    public enum AttachmentLinkMode : int
    {
        PlainText = 0,
        AuthenticatedLink = 1,
        UnauthenticatedLink = 2,
    }
}
