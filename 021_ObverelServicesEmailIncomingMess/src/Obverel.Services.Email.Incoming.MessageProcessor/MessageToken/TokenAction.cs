/*
 * Actions a message token can map to, numbered by declaration order from CloseIssue as 0 to
 * LocationId as 6.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

public enum TokenAction
{
    CloseIssue,
    NextAction,
    AssignedTo,
    Priority,
    SubStatus,
    UDF,
    LocationId
}
