// Stand-in for SecurityDriven.Inferno (not served): factories for .NET's HMAC classes.
using System.Security.Cryptography;

namespace SecurityDriven.Inferno.Mac;

public static class HMACFactories
{
    public static readonly Func<HMAC> HMACSHA1 = () => new System.Security.Cryptography.HMACSHA1();
    public static readonly Func<HMAC> HMACSHA256 = () => new System.Security.Cryptography.HMACSHA256();
    public static readonly Func<HMAC> HMACSHA384 = () => new System.Security.Cryptography.HMACSHA384();
    public static readonly Func<HMAC> HMACSHA512 = () => new System.Security.Cryptography.HMACSHA512();
}
