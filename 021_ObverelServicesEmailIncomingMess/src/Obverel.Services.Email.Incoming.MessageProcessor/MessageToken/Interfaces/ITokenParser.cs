/*
 * Contract for extracting the list of tokens found in a message string.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

public interface ITokenParser
{
    IList<Token> GetTokensFromString(string message);
}
