// Stand-in for SecurityDriven.Inferno (not served): Base32 text from bytes and back (no padding written,
// padding and case ignored when read).
using System.Text;

namespace SecurityDriven.Inferno.Extensions;

public static class Base32Extensions
{
    public static string ToBase32(this byte[] bytes, Base32Config config)
    {
        var sb = new StringBuilder((bytes.Length * 8 + 4) / 5);
        int buffer = 0, bits = 0;
        foreach (var b in bytes)
        {
            buffer = (buffer << 8) | b;
            bits += 8;
            while (bits >= 5)
            {
                sb.Append(config.Alphabet[(buffer >> (bits - 5)) & 31]);
                bits -= 5;
            }
        }

        if (bits > 0) sb.Append(config.Alphabet[(buffer << (5 - bits)) & 31]);
        return sb.ToString();
    }

    public static byte[] FromBase32(this string text, Base32Config config)
    {
        var output = new List<byte>(text.Length * 5 / 8);
        int buffer = 0, bits = 0;
        foreach (var c in text.TrimEnd('='))
        {
            var value = config.Alphabet.IndexOf(char.ToUpperInvariant(c));
            if (value < 0) throw new FormatException($"'{c}' is not a Base32 character");
            buffer = (buffer << 5) | value;
            bits += 5;
            if (bits >= 8)
            {
                output.Add((byte)(buffer >> (bits - 8)));
                bits -= 8;
            }
        }

        return output.ToArray();
    }
}
