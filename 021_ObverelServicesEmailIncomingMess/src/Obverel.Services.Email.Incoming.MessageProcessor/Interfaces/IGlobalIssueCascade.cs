/*
 * Contract for applying a note and token field updates for an existing issue, given the initiating
 * user and mailbox settings.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IGlobalIssueCascade
{
    Task Apply(ExistingIssue issue, Note newNote,
        MessageToken.FieldsToUpdate fieldsToUpdate, string initiatingUserId, MailboxSettings mailboxSettings);
}
