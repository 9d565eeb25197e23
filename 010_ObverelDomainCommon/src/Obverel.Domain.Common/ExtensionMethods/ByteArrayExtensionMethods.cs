/*
 * Hashes a byte array with any HashAlgorithm type that has a parameterless constructor, or returns
 * null when the array is null.
 */
using System.Security.Cryptography;

namespace Obverel.Domain.Common.ExtensionMethods;

public static class ByteArrayExtensionMethods
{
    public static string? ComputeCryptographicHash<THashAlgorithm>(this byte[]? inputByteArray)
        where THashAlgorithm :
            HashAlgorithm,
            IDisposable,
            new()
    {
        string? outputString = null;

        if (inputByteArray is not null)
        {
            using (var cryptographicHashProvider = new THashAlgorithm())
            {
                // BitConverter.ToString writes the digest as uppercase hex pairs joined by
                // hyphens, for example "0A-1B-FF", not as a plain hex string.
                outputString = BitConverter.ToString(cryptographicHashProvider.ComputeHash(inputByteArray));
            }
        }

        return outputString;
    }
}
