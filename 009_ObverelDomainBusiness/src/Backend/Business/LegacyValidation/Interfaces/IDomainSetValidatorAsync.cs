/*
 * Validates a whole set in one call. Because TSet is contravariant, a validator for a base type
 * accepts derived types.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.LegacyValidation.Interfaces
{
    public interface IDomainSetValidatorAsync<in TSet>
    {
        Task<IDomainValidationResults> ValidateSetAsync(IEnumerable<TSet> setToBeValidated);
    }
}
