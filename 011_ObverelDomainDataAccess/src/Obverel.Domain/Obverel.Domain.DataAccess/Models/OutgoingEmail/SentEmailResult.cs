/*
 * Outcome of sending one message: a nullable SmtpOperationResultCode plus full and simplified
 * error text.
 */
namespace Obverel.Domain.DataAccess.Models.OutgoingEmail;

public class SentEmailResult
{
    public int MessageId { get; set; }

    public int? SmtpOperationResultCode { get; set; }

    public string ErrorMessage { get; set; }

    public string SimplifiedErrorMessage { get; set; }
}
