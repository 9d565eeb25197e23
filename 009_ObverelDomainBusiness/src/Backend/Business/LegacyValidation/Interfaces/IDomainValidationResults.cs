/*
 * Result of a validation run: an IsValid flag, the DataAnnotations ValidationResult list and an
 * ErrorContainer.
 */
using Obverel.Domain.Models.User.Errors;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obverel.Domain.Business.LegacyValidation.Interfaces
{
    public interface IDomainValidationResults
    {
        bool IsValid { get; }

        IEnumerable<ValidationResult> ValidationResults { get; }

        ErrorContainer ValidationErrorContainer { get; }

    }
}
