/*
 * Contract for turning tokens from a message into issue changes: fields for a new issue, field
 * updates for an existing issue, and whether a close-issue token applies to that existing issue.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

public interface ITokenMapper
{
    Task<NewIssue> MapTokensToNewIssue(NewIssue issue, IList<Token> tokens, string initiatingUserId);

    Task<FieldsToUpdate> MapTokensToFieldsToUpdateForExistingIssue(ExistingIssue issue, IList<Token> tokensFromMessage,
        string initiatingUserId);

    Task<bool> IsCloseIssueTokenMappedToExistingIssue(ExistingIssue issue, IList<Token> tokens, string initiatingUserId);
}
