/*
 * Adapts the string-based ObverelSecurity password routines to the byte-array IEncrypter contract
 * under id 0, decoding input and encoding output as UTF-8. Key and IV are ignored, the generators
 * return empty arrays, and Decrypt always reports success because no authentication check is made.
 */
using System.Text;
using Obverel.Domain.SecureStorage.Interfaces;

namespace Obverel.Domain.Business.Encryption
{
    using Encoding = System.Text.Encoding;

    public class ObverelEncoder : IEncrypter
    {
        public int Id => 0;

        public byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
        {
            var result = ObverelSecurity.EncryptPlainTextObverelPassword(
                DecodeBytes(data));
            return EncodeBytes(result);
        }

        public DecryptionResult<byte[]> Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            var result = ObverelSecurity.DecryptObverelPassword(
                DecodeBytes(data));
            return DecryptionResult<byte[]>.SuccessResult(EncodeBytes(result));
        }

        private static string DecodeBytes(byte[] data) => Encoding.UTF8.GetString(data);
        private static byte[] EncodeBytes(string data) => Encoding.UTF8.GetBytes(data);

        public byte[] GenerateIv() => new byte[0];
        public byte[] GenerateKey() => new byte[0];
    }
}
