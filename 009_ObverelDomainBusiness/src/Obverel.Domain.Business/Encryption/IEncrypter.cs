/*
 * Contract for a cipher, identified by Id, that encrypts and decrypts with a caller-supplied key
 * and IV and can generate both.
 */
using Obverel.Domain.SecureStorage.Interfaces;
namespace Obverel.Domain.Business.Encryption;

public interface IEncrypter
{
    int Id { get; }
    byte[] Encrypt(byte[] data, byte[] key, byte[] iv);
    DecryptionResult<byte[]> Decrypt(byte[] data, byte[] key, byte[] iv);
    byte[] GenerateIv();
    byte[] GenerateKey();
}
