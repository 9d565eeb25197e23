// Stand-in for SecurityDriven.Inferno (not served): cryptographically strong random bytes (.NET RandomNumberGenerator).
using System.Security.Cryptography;

namespace SecurityDriven.Inferno;

public class CryptoRandom
{
    public byte[] NextBytes(int count) => RandomNumberGenerator.GetBytes(count);
}
