/*
 * Outcome of one rule check: IsRuleBroken, plus the broken rule's ValidationResult and its message
 * text.
 */
using System.ComponentModel.DataAnnotations;

namespace Obverel.Domain.Business.LegacyValidation.Interfaces
{
    public interface IRuleEvaluatorResult
    {
        bool IsRuleBroken { get; }

        ValidationResult BrokenRuleValidationResult { get; }

        string BrokenRuleMessage { get; }

    }
}
