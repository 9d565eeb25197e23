/*
 * Wraps another ISecureKeyStorage and runs each key request through the TracingHelpers base, which
 * is labelled with the wrapped type's name and the ScalableOrgLocation event id.
 */
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.SecureStorage.Interfaces;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.SecureStorage;

public class TracingSecureKeyStorage(ITracingInteractor tracingInteractor, ISecureKeyStorage secureKeyStorage)
    : TracingHelpers(tracingInteractor, TraceEventID.ScalableOrgLocation, secureKeyStorage.GetType().Name), ISecureKeyStorage
{
    private readonly ISecureKeyStorage _secureKeyStorage = secureKeyStorage;

    public byte[] RetrieveKey(int encrypterId)
    {
        // Only the encrypter id is passed to TraceArguments; the key lookup itself runs inside
        // Trace.
        TraceArguments(encrypterId);
        return Trace(() => _secureKeyStorage.RetrieveKey(encrypterId));
    }

    public byte[] RetrieveKey()
    {
        // The parameterless overload passes nothing to TraceArguments.
        return Trace(() => _secureKeyStorage.RetrieveKey());
    }
}
