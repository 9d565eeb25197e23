/*
 * Holds one email for a CSV report: a subject, a body, and the recipient's user id and email
 * address. The recipient details are copied out of RecipientInfo when the object is built.
 */
using Obverel.Domain.DataAccess.Models;

namespace Obverel.Domain.Business.ReportWriter.Models;

public class CsvEmail
{
  public string Subject { get; }
  public string Body { get; }
  public string RecipientUserId { get; }
  public string RecipientEmail { get; }

  public CsvEmail(string subject, string body, RecipientInfo recipientInfo)
  {
    Subject = subject;
    Body = body;
    RecipientUserId = recipientInfo.UserId;
    RecipientEmail = recipientInfo.Email;
  }
}
