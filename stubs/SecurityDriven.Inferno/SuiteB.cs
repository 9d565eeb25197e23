// Stand-in for SecurityDriven.Inferno (not served): authenticated encryption (encrypt-then-MAC).
// Keys for AES-256-CBC and HMAC-SHA384 are derived from the master key and the salt with HKDF-SHA384;
// output = random 16-byte IV | ciphertext | 32-byte tag (truncated HMAC-SHA384 over IV | ciphertext).
using System.Security.Cryptography;

namespace SecurityDriven.Inferno;

public static class SuiteB
{
    private const int _ivLength = 16;
    private const int _tagLength = 32;

    public static byte[] Encrypt(byte[] masterKey, ArraySegment<byte> plaintext, ArraySegment<byte>? salt = null)
    {
        var (encKey, macKey) = DeriveKeys(masterKey, salt);
        using var aes = Aes.Create();
        aes.Key = encKey;
        var iv = RandomNumberGenerator.GetBytes(_ivLength);
        var cipher = aes.EncryptCbc(plaintext.AsSpan(), iv);
        var output = new byte[_ivLength + cipher.Length + _tagLength];
        iv.CopyTo(output, 0);
        cipher.CopyTo(output, _ivLength);
        Tag(macKey, output.AsSpan(0, _ivLength + cipher.Length)).CopyTo(output, _ivLength + cipher.Length);
        return output;
    }

    public static bool Authenticate(byte[] masterKey, ArraySegment<byte> ciphertext, ArraySegment<byte>? salt = null)
    {
        if (ciphertext.Count < _ivLength + _tagLength) return false;
        var (_, macKey) = DeriveKeys(masterKey, salt);
        var body = ciphertext.AsSpan(0, ciphertext.Count - _tagLength);
        var tag = ciphertext.AsSpan(ciphertext.Count - _tagLength);
        return CryptographicOperations.FixedTimeEquals(Tag(macKey, body), tag);
    }

    /// <returns>The plaintext, or null when the ciphertext does not authenticate.</returns>
    public static byte[] Decrypt(byte[] masterKey, ArraySegment<byte> ciphertext, ArraySegment<byte>? salt = null)
    {
        if (!Authenticate(masterKey, ciphertext, salt)) return null;
        var (encKey, _) = DeriveKeys(masterKey, salt);
        using var aes = Aes.Create();
        aes.Key = encKey;
        var span = ciphertext.AsSpan();
        return aes.DecryptCbc(span.Slice(_ivLength, span.Length - _ivLength - _tagLength), span[.._ivLength]);
    }

    private static (byte[] EncKey, byte[] MacKey) DeriveKeys(byte[] masterKey, ArraySegment<byte>? salt)
    {
        var saltBytes = salt?.ToArray() ?? [];
        var keys = HKDF.DeriveKey(HashAlgorithmName.SHA384, masterKey, 64, saltBytes, "SuiteB"u8.ToArray());
        return (keys[..32], keys[32..]);
    }

    private static byte[] Tag(byte[] macKey, ReadOnlySpan<byte> data) => HMACSHA384.HashData(macKey, data)[.._tagLength];
}
