/*
 * Supplies key bytes, either for a given encrypter id or without one.
 */
namespace Obverel.Domain.SecureStorage.Interfaces;

public interface ISecureKeyStorage
{
    byte[] RetrieveKey(int encrypterId);
    byte[] RetrieveKey();
}
