/*
 * Encodes a byte array as a base-N string by reading it as one unsigned integer and dividing it
 * repeatedly by the alphabet size; Base56 is the preset alphabet.
 */
using System.Numerics;
using System.Text;

namespace Obverel.Domain.Business.Encryption
{
    public static class ConvertExtensions
    {
        public const string Base56Alphabet = "123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghjkmnpqrstuvwxyz";

        public static string ToBase56String(this byte[] toConvert, bool bigEndian = false)
        {
            return toConvert.ToBaseXString(Base56Alphabet, bigEndian);
        }

        public static string ToBaseXString(this byte[] toConvert, string alphabet, bool bigEndian = false)
        {
            var N = alphabet.Count();

            if (bigEndian)
            {
                // Array.Reverse works in place, so the caller's array comes back reversed;
                // BigInteger below reads the bytes little-endian.
                Array.Reverse(toConvert);
            }

            var bigRadixValue = new System.Numerics.BigInteger(toConvert, isUnsigned: true);
            var sb = new StringBuilder();

            while (bigRadixValue != 0)
            {
                bigRadixValue = BigInteger.DivRem(bigRadixValue, N, out var remainder);
                var idx = Math.Abs((int)remainder);
                _ = sb.Insert(0, alphabet[idx]);
            }

            // Zero bytes at the high end add no value, so each one becomes a leading
            // first-alphabet character; e.g. {0x3A, 0x00} gives 58 → "23", then "123".
            for (var i = toConvert.Length - 1; i >= 0 && toConvert[i] == 0; i--)
            {
                _ = sb.Insert(0, alphabet[0]);
            }

            return sb.ToString();
        }
    }
}
