/*
 * Validates a batch of UserSpecification items synchronously and returns a read-only collection of
 * UserSpecification.
 */
using Obverel.Domain.Models.User;
using System.Collections.Generic;

namespace Obverel.Domain.Business.LegacyValidation.Interfaces
{
    public interface IUserSpecificationSetPropertyValidator
    {
        IReadOnlyCollection<UserSpecification> ValidateSet(IEnumerable<UserSpecification> usersToBeValidated);
    }
}
