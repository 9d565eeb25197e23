/*
 * Contract for storing strings under Guid ids: saving returns a Guid, and reads return a
 * DecryptionResult whose flag reports success.
 */
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.SecureStorage.Interfaces;

public interface ISecureStorage
{
    Task<DecryptionResult<string>> RetrieveAsStringAsync(Guid id);
    DecryptionResult<string> RetrieveAsString(Guid id);
    Task<Guid> SaveAsync(string data);
    Task<Guid> ReplaceAsync(string data, Guid id);
    Task UpdateAsync(string data, Guid id);
    Task DeleteAsync(Guid id);
}
