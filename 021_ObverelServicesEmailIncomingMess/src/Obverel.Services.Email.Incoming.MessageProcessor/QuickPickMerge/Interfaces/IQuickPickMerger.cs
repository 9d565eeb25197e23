/*
 * Contract for merging a quick pick into a new issue, given the message subject.
 */
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;

namespace Obverel.Services.Email.Incoming.MessageProcessor.QuickPickMerge;

public interface IQuickPickMerger
{
    Task<NewIssue> Merge(NewIssue issue, QuickPick quickPick, string messageSubject);
}
