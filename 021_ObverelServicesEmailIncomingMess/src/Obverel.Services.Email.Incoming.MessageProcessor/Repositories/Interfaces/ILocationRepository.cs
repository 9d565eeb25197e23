/*
 * Contract for finding a location by its string id, where null means not found.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface ILocationRepository
{
    Task<Location?> FindById(string locationId);
}
