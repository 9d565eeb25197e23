/*
 * Holds the outcome of a domain validation as a validity flag, a sequence of ValidationResult
 * entries and an error container, with a static factory that builds these outcomes. Every invalid
 * outcome passes through FromInvalidResults. It turns null input into an empty list, picks the
 * container message and records the calling member as the error source. The valid outcome uses an
 * empty result list and an empty container.
 */
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using static Obverel.Domain.Common.Interactors.TracingExtensionsMethods;

namespace Obverel.Domain.Business.LegacyValidation
{
    public class DomainValidationResults : IDomainValidationResults
    {
        private const string _domainValidationResultsInstanceStateSummaryTemplate = "IsValid:  {0} | ValidationResults: {1} | ValidationErrorContainer: {2}";

        private readonly bool _isValid;
        private readonly IEnumerable<ValidationResult> _validationResults;
        private readonly Models.User.Errors.ErrorContainer _validationErrorContainer;

        public bool IsValid => _isValid;

        public IEnumerable<ValidationResult> ValidationResults => _validationResults;

        public Models.User.Errors.ErrorContainer ValidationErrorContainer => _validationErrorContainer;

        public DomainValidationResults(bool isValid, IEnumerable<ValidationResult> validationResults, Models.User.Errors.ErrorContainer validationErrorContainer) =>
            (_isValid, _validationResults, _validationErrorContainer) =
                (isValid, validationResults, validationErrorContainer);

        public override string ToString()
        {
            // A null error container prints as an empty string, and the results are joined with
            // commas.
            return string.Format(_domainValidationResultsInstanceStateSummaryTemplate, IsValid, ValidationResults.DelimitedTextIfNonNull(","), ValidationErrorContainer != null ? ValidationErrorContainer.ToString() : string.Empty);
        }
    }

    public static class DomainValidationResultsFactory
    {
        /// <summary>
        /// Named constants for the validity flag, so each construction reads as valid or invalid.
        /// </summary>
        private const bool _isValid = true;
        private const bool _isInvalid = false;

        private static string GenerateValidationMessage(IEnumerable<ValidationResult> validationResultset = null, string customValidationErrorMessage = null) 
        {
            // A non-blank custom message wins; otherwise the result messages are joined one per
            // line. Example: a custom message made only of spaces is ignored, and the joined
            // results are used.
            if (string.IsNullOrWhiteSpace(customValidationErrorMessage) == false) 
            {
                return customValidationErrorMessage;
            }

            return validationResultset.DelimitedTextIfNonNull(Environment.NewLine);
        }

        /// <summary>
        /// When validationErrorSource is omitted, the compiler supplies the calling member's name
        /// as the container source.
        /// </summary>
        public static IDomainValidationResults FromInvalidResults(IEnumerable<ValidationResult> validationResultset, string customValidationErrorMessage = null, [System.Runtime.CompilerServices.CallerMemberName] string validationErrorSource = null)
        {
            // Null becomes an empty list. ToList takes one snapshot, so the stored results and the
            // generated message come from the same items even if the source is a lazy query.
            var validationErrorInstanceValidationResults = (validationResultset ?? Enumerable.Empty<ValidationResult>()).ToList();

            return new DomainValidationResults(_isInvalid,
                                               validationErrorInstanceValidationResults,
                                               Models.User.Errors.ErrorContainerFactory.FromExplicitSpecification(source : validationErrorSource, message: GenerateValidationMessage(validationErrorInstanceValidationResults, customValidationErrorMessage)));
        }

        public static IDomainValidationResults FromSingleInvalidResult(ValidationResult invalidResult, string customValidationErrorMessage = null, [System.Runtime.CompilerServices.CallerMemberName] string validationErrorSource = null) 
        {
            // A null result becomes an empty list, so without a custom message the container
            // message comes from an empty join. Passing validationErrorSource on keeps the outer
            // caller's name instead of this method's.
            return FromInvalidResults(validationResultset: invalidResult == null
                                                            ? Enumerable.Empty<ValidationResult>() 
                                                            : new [] { invalidResult }, 
                                      customValidationErrorMessage: customValidationErrorMessage,
                                      validationErrorSource: validationErrorSource);
        }

        public static IDomainValidationResults FromSingleInvalidResultMessage(string customValidationErrorMessage, [System.Runtime.CompilerServices.CallerMemberName] string validationErrorSource = null) 
        {
            // No custom message is passed on, so the container message is built from this single
            // ValidationResult.
            return FromSingleInvalidResult(invalidResult: new ValidationResult(customValidationErrorMessage), validationErrorSource: validationErrorSource);
        }

        public static IDomainValidationResults FromValidResults()
        {
            // Valid outcomes carry no results and an empty container rather than nulls.
            return new DomainValidationResults(_isValid, Enumerable.Empty<ValidationResult>(), Models.User.Errors.ErrorContainerFactory.FromEmpty());
        }
    }
}
