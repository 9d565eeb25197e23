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
        public DTOValidationResult()
        {
            Severity = Severities.Medium;
            Category = Categories.GeneralValidationFailure;
        }

        public DTOValidationResult(Categories category, Severities severity, ApplicationResourceManager.ResourceString resourceString, params string[] formattingText)
        {
            Severity = severity;
            Category = category;
            Message = formattingText == null
                ? ApplicationResourceManager.GetResourceString(resourceString)
                : ApplicationResourceManager.GetFormattedResourceString(resourceString, arguments: formattingText);
        }

        public DTOValidationResult(Categories category, Severities severity, ValidationResult validationResult)
        {
            Throw.IfIsNull(validationResult, "The ValidationResult parameter was null.");

            Severity = severity;
            Category = category;
            Message = validationResult.ErrorMessage;
        }

        public Severities Severity { get; set; }

        public Categories Category { get; set; }

        public string Message { get; set; }
        
        public enum Categories
        {
            GeneralValidationFailure,
            PropertyValidationFailure,
            DuplicationValidationFailure,
            ExistenceFailure
        }

        public enum Severities
        {
            Low,
            Medium,
            High
        }

        public override string ToString()
        {
            return this.Message ?? string.Empty;
        }
    }
}
