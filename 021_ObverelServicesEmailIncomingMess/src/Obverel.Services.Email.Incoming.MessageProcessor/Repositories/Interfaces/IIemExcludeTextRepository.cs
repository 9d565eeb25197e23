/*
 * Contract for loading the text items to exclude from message content.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface IIemExcludeTextRepository
{
    Task<IList<string>> GetIemExcludeTextItems();
}
