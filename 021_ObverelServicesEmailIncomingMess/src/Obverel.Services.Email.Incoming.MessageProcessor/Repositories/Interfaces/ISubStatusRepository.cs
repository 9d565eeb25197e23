/*
 * Contract for finding a sub-status id by name, where null means no match.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface ISubStatusRepository
{
    Task<int?> FindByName(string value);
}
