/*
 * Contract for reading quick picks by id or name, null when missing, and for listing every id and
 * name.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface IQuickPickRepository
{
    Task<QuickPick?> GetById(int id);

    Task<QuickPick?> GetByName(string name);

    Task<IEnumerable<QuickPickIdAndName>> GetAllIdsAndNames();
}
