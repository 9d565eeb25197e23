/*
 * Gathers the outcome of validating an entity and renders its errors as a multi-line text summary.
 * ToString passes this instance to the static formatter with the default line format.
 */
using System.Text;

namespace Obverel.Domain.Common.Infrastructure;

public class EntityValidationResults
{
    /// <summary>
    /// Positional format for one error line: {0} is the property name and {1} the message, so a
    /// property Name with message Required renders as 'Name':  Required.
    /// </summary>
    public const string DEFAULT_VALIDTION_RESULT_ERROR_MESSAGE_FORMAT = "'{0}':  {1}";
    /// <summary>
    /// Starts true and is never derived from ValidationErrors, so callers must set it to false for
    /// any summary to be produced.
    /// </summary>
    public bool IsValid { get; set; } = true;
    public IEnumerable<EntityValidationError> ValidationErrors { get; set; } = new List<EntityValidationError>();

    public override string ToString()
    {
        return GenerateErrorMessageSummary(this);
    }

    public static string GenerateErrorMessageSummary(EntityValidationResults? entityValidationResults, string errorMessageFormat = DEFAULT_VALIDTION_RESULT_ERROR_MESSAGE_FORMAT)
    {
        string? errorMessageSummaryString = null;

        // A null result, or one marked valid, returns an empty string even when errors are
        // present. An invalid result with no errors yields only the header lines.
        if (entityValidationResults is { IsValid: false })
        {
            // Capacity is a rough guess of 100 characters per error. ValidationErrors is
            // enumerated again below, so a lazily built sequence runs twice.
            StringBuilder errorMessageSummary = new(entityValidationResults.ValidationErrors.Count() * 100);
            errorMessageSummary.AppendLine("Validation Error Summary:");
            errorMessageSummary.AppendLine();

            entityValidationResults.ValidationErrors.ToList().ForEach(x =>
            {
                errorMessageSummary.AppendFormat(errorMessageFormat, x.PropertyName, x.ErrorMessage);
                errorMessageSummary.AppendLine();
            });

            errorMessageSummaryString = errorMessageSummary.ToString();
        }

        return errorMessageSummaryString ?? string.Empty;
    }
}
