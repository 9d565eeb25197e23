/*
 * Contract for reading an email subject: whether it is a reply, and the issue number found with an
 * issue label, or null.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IEmailSubject
{
    bool IsReply(string emailSubject);

    int? GetIssueNumber(string emailSubject,
        string issueLabel);
}
