// Stand-in for SecurityDriven.Inferno (not served): a Base32 alphabet (Rfc = RFC 4648).
namespace SecurityDriven.Inferno.Extensions;

public class Base32Config
{
    public static readonly Base32Config Rfc = new("ABCDEFGHIJKLMNOPQRSTUVWXYZ234567");

    public Base32Config(string alphabet) => Alphabet = alphabet;

    public string Alphabet { get; }
}
