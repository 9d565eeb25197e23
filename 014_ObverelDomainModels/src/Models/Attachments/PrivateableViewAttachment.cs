/*
 * Attachment view with a private flag; BlockablePrivateableViewAttachment builds on it.
 */
namespace Obverel.Domain.Models.Attachments;

public class PrivateableViewAttachment : ViewAttachment
{
    public bool IsPrivate { get; set; }
}
