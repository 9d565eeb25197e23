/*
 * Builds rule evaluator results: the unbroken form has neither a validation result nor a message,
 * while the broken form carries both, and a null validationResult passed here still reads as
 * unbroken.
 */
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using System.ComponentModel.DataAnnotations;

namespace Obverel.Domain.Business.LegacyValidation
{
	public static class RuleEvaluationResultFactory
	{
		public static IRuleEvaluatorResult CreateRuleEvaluatorResultForUnbrokenRule()
		{
			return new RuleEvaluatorResult();
		}

		public static IRuleEvaluatorResult CreateRuleEvaluatorResultForBrokenRule(ValidationResult validationResult, string errorMessage)
		{
			return new RuleEvaluatorResult(validationResult, errorMessage);
		}
	}
}
