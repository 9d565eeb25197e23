/*
 * Pairs a value with a flag saying whether decryption succeeded; the private constructor means
 * instances come only from the two factories.
 */
namespace Obverel.Domain.SecureStorage.Interfaces;

public class DecryptionResult<TResult>
{
    public TResult Data { get; }
    public bool WasDecryptionSuccessful { get; }

    private DecryptionResult(TResult data, bool wasDecryptionSuccessful)
    {
        Data = data;
        WasDecryptionSuccessful = wasDecryptionSuccessful;
    }

    public static DecryptionResult<TResult> SuccessResult(TResult data)
    {
        return new DecryptionResult<TResult>(data, true);
    }
    
    public static DecryptionResult<TResult> FailureResult()
    {
        // A failure carries default(TResult), so callers must check the flag before reading Data.
        return new DecryptionResult<TResult>(default(TResult), false);
    }
    
}
