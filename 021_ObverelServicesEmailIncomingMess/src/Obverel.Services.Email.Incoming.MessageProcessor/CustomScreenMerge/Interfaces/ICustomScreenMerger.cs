/*
 * Contract for returning a new issue adjusted to the custom screen of its issue type.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.CustomScreenMerge;

public interface ICustomScreenMerger
{
    Task<NewIssue> Merge(NewIssue issue);
}
