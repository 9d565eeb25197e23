/*
 * Describes one validation failure as a message with a severity and a flag-style category. The
 * message comes from a localized resource string, optionally formatted, or from a data-annotations
 * ValidationResult. DTOValidationResults joins these messages and takes the category of the most
 * severe entry for its exception.
 */
using System.ComponentModel.DataAnnotations;

using ApplicationResourceManager = Obverel.Resources.Globalization.ApplicationResourceManager;

using Obverel.Domain.Common.Exceptions;
using Obverel.Domain.Common.Utilities;

namespace Obverel.Domain.Common.Validation
{
    /// <summary>
    /// Provides the details of a validation-related test failure (i.e., a specific validation test generated a false condition).
    /// </summary>
    public class DTOValidationResult
    {
        /// <summary>
        /// Defaults to medium severity and a general failure. Message stays null, and ToString
        /// turns that null into an empty string.
        /// </summary>
        public DTOValidationResult()
        {
            Severity = Severities.Medium;
            Category = Categories.GeneralValidationFailure;
        }

        public DTOValidationResult(Categories category, Severities severity, ApplicationResourceManager.ResourceString resourceString, params string[] formattingText)
        {
            Severity = severity;
            Category = category;
            // formattingText is null only when null is passed explicitly. Called with no extra
            // arguments, the params array is empty, so the formatting overload is still used.
            Message = formattingText == null
                ? ApplicationResourceManager.GetResourceString(resourceString)
                : ApplicationResourceManager.GetFormattedResourceString(resourceString, formattingText: formattingText);
        }

        public DTOValidationResult(Categories category, Severities severity, ValidationResult validationResult)
        {
            // A null validationResult throws NullException through Throw.IfIsNull before any
            // property is set.
            Throw.IfIsNull(validationResult, "The ValidationResult parameter was null.");

            Severity = severity;
            Category = category;
            Message = validationResult.ErrorMessage;
        }

        public Severities Severity { get; set; }

        public Categories Category { get; set; }

        public string Message { get; set; }
        
        /// <summary>
        /// Categories of a validation failure; they combine as flags (e.g. Cache | DataAnnotations).
        /// </summary>
        [Flags]
        public enum Categories : long
        {
            /// <summary>
            /// The enum is backed by long because Warning uses bit 32. Each category owns one bit,
            /// so values combine with |. ContainsErrorOfCategory compares by equality, so a
            /// combined value matches only the identical combination.
            /// </summary>
            None = 0,
            GeneralValidationFailure = 1L << 0,
            PropertyValidationFailure = 1L << 1,
            DuplicationValidationFailure = 1L << 2,
            ExistenceFailure = 1L << 3,
            ApplicationProcessing = 1L << 4,
            Argument = 1L << 5,
            Cache = 1L << 6,
            Creation = 1L << 7,
            CustomError = 1L << 8,
            DTO = 1L << 9,
            DataAnnotations = 1L << 10,
            DataModel = 1L << 11,
            DataModelOperations = 1L << 12,
            DataModelValidation = 1L << 13,
            DataPropertyValue = 1L << 14,
            DefaultPropertyValidation = 1L << 15,
            FailureRetrievingResults = 1L << 16,
            General = 1L << 17,
            InvalidData = 1L << 18,
            InvalidEntity = 1L << 19,
            InvalidValue = 1L << 20,
            ModelInstanceBusinessRule = 1L << 21,
            NoEntityInstanceExists = 1L << 22,
            NotFound = 1L << 23,
            OperationFailed = 1L << 24,
            OperationsMessage = 1L << 25,
            ProcessingFailure = 1L << 26,
            Read = 1L << 27,
            Retrieval = 1L << 28,
            SpecificProperty = 1L << 29,
            User = 1L << 30,
            Validation = 1L << 31,
            Warning = 1L << 32,
            /// <summary>
            /// ~0L sets all 64 bits, including bits no member uses.
            /// </summary>
            All = ~0L
        }

        /// <summary>
        /// Severities, from the least to the most severe.
        /// </summary>
        public enum Severities
        {
            /// <summary>
            /// Declaration order gives the values 0 to 6. DTOValidationResults sorts on these
            /// values to find the most severe result, so reordering or inserting members changes
            /// which result wins.
            /// </summary>
            Low,
            Warning,
            Medium,
            Error,
            High,
            Critical,
            Fatal
        }

        public override string ToString()
        {
            return this.Message ?? string.Empty;
        }
    }
}
