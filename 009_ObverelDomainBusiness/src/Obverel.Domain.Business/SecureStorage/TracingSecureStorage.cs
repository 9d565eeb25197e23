/*
 * Wraps another ISecureStorage and delegates each call through the TracingHelpers base, which is
 * labelled with the wrapped type's name. Guids are passed to TraceArguments, while the data
 * strings being stored are not. The method results come from the wrapped instance.
 */
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.SecureStorage.Interfaces;
using System;
using System.Threading.Tasks;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.SecureStorage;

public class TracingSecureStorage(ITracingInteractor tracingInteractor, ISecureStorage secureStorage)
    : TracingHelpers(tracingInteractor, TraceEventID.ScalableOrgLocation, secureStorage.GetType().Name), ISecureStorage
{
    private readonly ISecureStorage _secureStorage = secureStorage;

    public Task<DecryptionResult<string>> RetrieveAsStringAsync(Guid id)
    {
        TraceArguments(id);
        // The explicit type argument selects the TraceAsync overload that returns the decryption
        // result.
        return TraceAsync<DecryptionResult<string>>(() => _secureStorage.RetrieveAsStringAsync(id));
    }

    public DecryptionResult<string> RetrieveAsString(Guid id)
    {
        TraceArguments(id);
        return Trace<DecryptionResult<string>>(() => _secureStorage.RetrieveAsString(id));
    }

    public Task<Guid> SaveAsync(string data)
    {
        // No arguments are traced here, so the string being saved is kept out of TraceArguments;
        // TraceWithResultAsync is used for the Guid result.
        return TraceWithResultAsync(() => _secureStorage.SaveAsync(data));
    }

    public Task<Guid> ReplaceAsync(string data, Guid id)
    {
        TraceArguments(id);
        // Only the old id goes to TraceArguments, not the replacement data; the new Guid comes
        // back through TraceWithResultAsync.
        return TraceWithResultAsync(() => _secureStorage.ReplaceAsync(data, id));
    }

    public Task UpdateAsync(string data, Guid id)
    {
        TraceArguments(id);
        return TraceAsync(() => _secureStorage.UpdateAsync(data, id));
    }

    public Task DeleteAsync(Guid id)
    {
        TraceArguments(id);
        // The id is passed to TraceArguments, but the delete call goes straight to the wrapped
        // storage without a TraceAsync wrapper.
        return _secureStorage.DeleteAsync(id);
    }
}
