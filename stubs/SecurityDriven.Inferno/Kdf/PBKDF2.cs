// Stand-in for SecurityDriven.Inferno (not served): PBKDF2 (RFC 8018) over the HMAC that the factory makes,
// computed by .NET's Rfc2898DeriveBytes; the password is taken as UTF-8.
using System.Security.Cryptography;

namespace SecurityDriven.Inferno.Kdf;

public class PBKDF2 : DeriveBytes
{
    private readonly byte[] _password;
    private readonly byte[] _salt;
    private readonly int _iterations;
    private readonly HashAlgorithmName _hash;
    private byte[] _derived = [];
    private int _position;

    public PBKDF2(Func<HMAC> hmacFactory, string password, byte[] salt, int iterations)
    {
        _password = System.Text.Encoding.UTF8.GetBytes(password);
        _salt = salt;
        _iterations = iterations;
        using var hmac = hmacFactory();
        // Inferno's PBKDF2 runs whatever HMAC the factory makes; this stub accepts only SHA1,
        // SHA256, SHA384 and SHA512 HMACs and throws otherwise.
        _hash = hmac switch
        {
            HMACSHA1 => HashAlgorithmName.SHA1,
            HMACSHA256 => HashAlgorithmName.SHA256,
            HMACSHA384 => HashAlgorithmName.SHA384,
            HMACSHA512 => HashAlgorithmName.SHA512,
            _ => throw new NotSupportedException($"HMAC {hmac.GetType().Name} is not supported")
        };
    }

    public override byte[] GetBytes(int cb)
    {
        if (_derived.Length < _position + cb)
        {
            _derived = Rfc2898DeriveBytes.Pbkdf2(_password, _salt, _iterations, _hash, _position + cb);
        }

        var result = _derived[_position..(_position + cb)];
        _position += cb;
        return result;
    }

    public override void Reset() => _position = 0;
}
