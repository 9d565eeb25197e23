/*
 * Contract for finding a priority by name, where null means no match.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface IPriorityRepository
{
    Task<Priority?> FindByName(string priorityName);
}
