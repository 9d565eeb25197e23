/*
 * Outcome of a password save, which can only be built through the Success and Error factories
 * because the constructor is private.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Business.Authentication.Passwords.Models
{
    public class PasswordSaveResult
    {
        private PasswordSaveResult(IList<PasswordValidationResult> validationResults = null,
            bool wasSaveSuccessful = false)
        {
            // A null list becomes an empty one, so callers can enumerate ValidationResults without
            // a null check.
            ValidationResults = validationResults ?? new List<PasswordValidationResult>();
            WasSaveSuccessful = wasSaveSuccessful;
        }

        public IList<PasswordValidationResult> ValidationResults { get; }
        public bool WasSaveSuccessful { get; }

        /// <summary>
        /// Success always carries an empty result list, while Error always has WasSaveSuccessful
        /// false.
        /// </summary>
        public static PasswordSaveResult Success() => new PasswordSaveResult(wasSaveSuccessful: true);

        public static PasswordSaveResult Error(IList<PasswordValidationResult> validationResults = null)
            => new PasswordSaveResult(validationResults);
    }
}
