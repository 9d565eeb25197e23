/*
 * Contract for looking up a directory user by email address and checking whether any directory
 * server is reachable.
 */
using Obverel.Domain.Models;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IActiveDirectory
{
    Task<ActiveDirectoryResult> GetUserForEmail(string emailAddress);

    Task<bool> AreAnyServersAvailable();
}
