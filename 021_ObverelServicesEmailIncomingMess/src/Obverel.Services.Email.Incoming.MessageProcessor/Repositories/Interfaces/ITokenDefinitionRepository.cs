/*
 * Contract for loading every token definition as a list.
 */
using Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface ITokenDefinitionRepository
{
    Task<IList<TokenDefinition>> GetTokenDefinitions();
}
