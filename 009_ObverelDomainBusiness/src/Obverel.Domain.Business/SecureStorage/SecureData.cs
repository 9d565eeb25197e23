/*
 * Implements ISecureStorage by encrypting UTF-8 bytes with the method-1 encrypter and storing the
 * ciphertext, IV and encrypter id in SecureDataContainer rows through the repository. Keys come
 * from ISecureKeyStorage by encrypter id. A read decrypts with the encrypter recorded on the row.
 * After a successful decrypt, rows whose method is below 1 are re-encrypted with method 1 and
 * written back, so older rows migrate as they are read. Replace inserts a new row under a new Guid
 * and then deletes the old one, while Update overwrites the row with the given id.
 */
using Obverel.Domain.Business.Encryption;
using Obverel.Domain.DataAccess.Repository.SecureStorage;
using Obverel.Domain.Models.SecureStorage;
using Obverel.Domain.SecureStorage.Interfaces;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.SecureStorage
{
    using Encoding = System.Text.Encoding;

    public class SecureData(ISecureKeyStorage secureKeyStorage, IProtectedDataRepository protectedDataRepository) : ISecureStorage
    {
        private ISecureKeyStorage _secureKeyStorage = secureKeyStorage;
        private IProtectedDataRepository _protectedDataRepository = protectedDataRepository;

        private byte[] GetKey(int encrypterId)
        {
            return _secureKeyStorage.RetrieveKey(encrypterId);
        }

        private SecureDataContainer EncryptData(byte[] raw, SecureDataContainer protectedData)
        {
            // New writes always use method 1, and the key is looked up by that encrypter's own Id.
            var encrypter = EncrypterFactory.GetEncrypterForMethod(1);
            var key = GetKey(encrypter.Id);
            // A fresh IV is generated for each encryption and stored in the container with the
            // ciphertext.
            var iv = encrypter.GenerateIv();

            // The incoming Id and CreatedDate are kept, so a re-encryption replaces the same row
            // and does not create a new one.
            var container = new SecureDataContainer(
                protectedData.Id,
                encrypter.Encrypt(raw, key, iv),
                iv,
                encrypter.Id,
                protectedData.CreatedDate);
            return container;
        }

        private DecryptionResult<byte[]> Decrypt(SecureDataContainer protectedData)
        {
            // The encrypter is chosen from the method stored on the row, so rows written by an
            // older method still decrypt.
            var encryptor = EncrypterFactory.GetEncrypterForMethod(protectedData.Method);
            var key = GetKey(encryptor.Id);

            return encryptor.Decrypt(protectedData.Data, key, protectedData.Salt);
        }

        private static DecryptionResult<string> GetDecryptionResultAsString(DecryptionResult<byte[]> result)
        {
            // Data is dereferenced only on success, and the bytes are decoded as UTF-8 to match
            // how SaveAsync encoded them.
            return result.WasDecryptionSuccessful
                ? DecryptionResult<string>.SuccessResult(Encoding.UTF8.GetString(result.Data!))
                : DecryptionResult<string>.FailureResult();
        }

        private async Task UpdateIfNecessaryAsync(byte[] raw, SecureDataContainer protectedData)
        {
            // A row with method 0, for example, is re-encrypted with method 1 and saved back; rows
            // already at method 1 are left untouched.
            if (protectedData.Method < 1)
            {
                var updatedContainer = EncryptData(raw, protectedData);

                await _protectedDataRepository.UpdateAndSaveAsync(updatedContainer);
            }
        }

        private async Task<DecryptionResult<byte[]>> DecryptAndUpdateIfNecessaryAsync(SecureDataContainer protectedData)
        {
            // An id the repository cannot find arrives here as null and becomes a failure result
            // rather than an exception.
            if (protectedData == null)
            {
                return DecryptionResult<byte[]>.FailureResult();
            }

            var decrypted = Decrypt(protectedData);
            if (decrypted.WasDecryptionSuccessful)
            {
                await UpdateIfNecessaryAsync(decrypted.Data!, protectedData);
            }

            return decrypted;
        }

        /// <summary>
        /// Informs caller of the result of the decryption using a successful flag
        /// </summary>
        /// <param name="id">Id of the saved data</param>
        private async Task<DecryptionResult<byte[]>> RetrieveAsync(Guid id)
        {
            var container = await _protectedDataRepository.FindAsync(id);

            return await DecryptAndUpdateIfNecessaryAsync(container);
        }

        private async Task<Guid> SaveAsync(byte[] data)
        {
            // The -1 method and null data and IV are placeholders that EncryptData replaces; only
            // the new Guid and creation time carry through.
            var emptyContainer = new SecureDataContainer(Guid.NewGuid(), null, null, -1, DateTime.UtcNow);

            var protectedData = EncryptData(data, emptyContainer);

            await _protectedDataRepository.InsertAndSaveAsync(protectedData);

            return protectedData.Id;
        }

        private async Task<Guid> ReplaceAsync(byte[] data, Guid id)
        {
            // The new row is written before the old one is deleted. Afterwards the old Guid no
            // longer resolves, so callers must store the returned id.
            var newId = await SaveAsync(data);

            await _protectedDataRepository.DeleteAsync(id);

            return newId;
        }

        /// <summary>
        /// Retrieve the value for the given key
        /// </summary>
        public async Task<DecryptionResult<string>> RetrieveAsStringAsync(Guid id)
        {
            return GetDecryptionResultAsString(await RetrieveAsync(id));
        }

        public DecryptionResult<string> RetrieveAsString(Guid id)
        {
            // Blocks the calling thread until the asynchronous retrieve completes.
            return RetrieveAsStringAsync(id).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Store the data under a new key, using the default encrypter
        /// </summary>
        public Task<Guid> SaveAsync(string data)
        {
            return SaveAsync(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Replace the data under the supplied key with the new value, using the default encrypter
        /// </summary>
        public Task<Guid> ReplaceAsync(string data, Guid id)
        {
            return ReplaceAsync(Encoding.UTF8.GetBytes(data), id);
        }

        public async Task UpdateAsync(string data, Guid id)
        {
            // Reuses the given id with the current UTC time as the container's creation date, and
            // encrypts with the default method regardless of the row's previous method.
            var emptyContainer = new SecureDataContainer(id, null, null, -1, DateTime.UtcNow);

            var protectedData = EncryptData(Encoding.UTF8.GetBytes(data), emptyContainer);

            await _protectedDataRepository.UpdateAndSaveAsync(protectedData);
        }

        public Task DeleteAsync(Guid id)
        {
            return _protectedDataRepository.DeleteAsync(id);
        }
    }

}
