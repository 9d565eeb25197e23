/*
 * Issue states numbered by declaration order, so Closed is 0 and Open is 1.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public enum IssueStatus
{
    Closed,
    Open
}
