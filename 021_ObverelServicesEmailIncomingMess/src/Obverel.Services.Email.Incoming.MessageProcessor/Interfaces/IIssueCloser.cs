/*
 * Contract for closing an issue by number on behalf of the initiating user.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IIssueCloser
{
    Task Close(int issueNbr, string initiatingUserId);
}
