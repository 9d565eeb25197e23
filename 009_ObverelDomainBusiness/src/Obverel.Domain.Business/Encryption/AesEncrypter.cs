/*
 * Wraps the Inferno SuiteB routines as the encrypter registered under the factory's default id,
 * pairing authenticated encryption with random key and IV generation. Decrypt authenticates first,
 * so a wrong key or altered bytes yield a failure result and never reach decryption.
 */
using SecurityDriven.Inferno;
using Obverel.Domain.SecureStorage.Interfaces;

namespace Obverel.Domain.Business.Encryption
{
    public class AesEncrypter : IEncrypter
    {
        /// <summary>
        /// Sizes in bytes: CryptoRandom produces a 16-byte IV and a 32-byte key.
        /// </summary>
        private const int _ivSize = 16;
        private const int _keySize = 32;

        public int Id => EncrypterFactory.DefaultEncypterId;

        public byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
        {
            return SuiteB.Encrypt(key, data.AsArraySegment(), iv.AsArraySegment());
        }

        public DecryptionResult<byte[]> Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            if(!SuiteB.Authenticate(key, data.AsArraySegment(), iv.AsArraySegment()))
            {
                return DecryptionResult<byte[]>.FailureResult();
            }

            var data2 = SuiteB.Decrypt(key, data.AsArraySegment(), iv.AsArraySegment());

            return DecryptionResult<byte[]>.SuccessResult(data2);
        }

        public byte[] GenerateIv()
        {
            return new CryptoRandom().NextBytes(_ivSize);
        }

        public byte[] GenerateKey()
        {
            return new CryptoRandom().NextBytes(_keySize);
        }
    }
}
