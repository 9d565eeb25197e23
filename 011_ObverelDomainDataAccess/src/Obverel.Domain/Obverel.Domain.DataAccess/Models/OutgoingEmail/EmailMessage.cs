/*
 * One outgoing email with id, recipient, subject, body, sender name and address, plus integer
 * SourceType and SourceId.
 */
namespace Obverel.Domain.DataAccess.Models.OutgoingEmail;

public class EmailMessage
{
    public int MessageID { get; set; }

    public string ToEmailAddress { get; set; }

    public string Subject { get; set; }

    public string Body { get; set; }

    public string EmailSenderName { get; set; }

    public string EmailSenderAddress { get; set; }

    public int SourceType { get; set; }

    public int SourceId { get; set; }
}
