/*
 * Contract for deriving integer-keyed string pairs for Udfs from tokens and their definitions,
 * wrapped in an Optional so the result can be absent.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

public interface IUdfTokenMapper
{
    Task<Optional<IEnumerable<KeyValuePair<int, string>>>> GetUserDefinedFieldsFromTokens(
        IEnumerable<Token> tokenCollection,
        IList<TokenDefinition> tokenDefinitions, string initiatingUserId, string submittingUserId);
}
