/*
 * Contract for finding an existing issue from an email subject, where null means none was found.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IGetExistingIssue
{
    Task<ExistingIssue?> GetExistingIssueByEmailSubject(string subject);
}
