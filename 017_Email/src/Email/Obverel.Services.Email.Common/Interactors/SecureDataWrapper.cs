/*
 * Adapts the secure storage service to the password lookup interface by fetching a stored value by
 * id and returning the text together with a flag that tells whether decryption succeeded.
 */
using System;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Services.Email.Common.Exceptions;

namespace Obverel.Services.Email.Common.Interactors
{
    public class SecureDataWrapper : ISecurePasswordStorage
    {
        private readonly ISecureStorage _secureStorage;

        public SecureDataWrapper(ISecureStorage secureStorage)
        {
            _secureStorage = secureStorage;
        }
        public async Task<(string ClearTextPassword, bool IsValid)> DecryptPassword(Guid PasswordId)
        {
            try
            {
                // A failed decryption is reported through IsValid, not by an exception; any
                // exception from the storage call is wrapped in SecureDataNotFoundException, with
                // the original kept as the inner exception.
                var decryptResult = await _secureStorage.RetrieveAsStringAsync(PasswordId);
                return (decryptResult.Data, decryptResult.WasDecryptionSuccessful);
            }
            catch (Exception ex)
            {
                throw new SecureDataNotFoundException("Secure data could not be found.", ex);
            }
        }
    }
}
