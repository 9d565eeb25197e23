/*
 * Holds one rule evaluation outcome. Whether the rule is broken is decided only by the presence of
 * a validation result; the message plays no part, so a result with a message but a null validation
 * result still reports IsRuleBroken as false.
 */
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using System.ComponentModel.DataAnnotations;

namespace Obverel.Domain.Business.LegacyValidation
{
	public class RuleEvaluatorResult : IRuleEvaluatorResult
	{
		private readonly ValidationResult _brokenRuleValidationResult;
		private readonly string _brokenRuleMessage;
		/// <summary>
		/// Derived from the validation result alone, so no separate flag can drift out of step with
		/// it.
		/// </summary>
		public bool IsRuleBroken => _brokenRuleValidationResult != null;

		public ValidationResult BrokenRuleValidationResult => _brokenRuleValidationResult;

		public string BrokenRuleMessage => _brokenRuleMessage;

		#region Public Constructors

		public RuleEvaluatorResult(ValidationResult brokenRuleValidationResult, string brokenRuleMessage)
		{
			_brokenRuleValidationResult = brokenRuleValidationResult;
			_brokenRuleMessage = brokenRuleMessage;
		}

		#endregion Public Constructors

		/// <summary>
		/// Produces the unbroken result, with both fields null.
		/// </summary>
		public RuleEvaluatorResult() : this(brokenRuleValidationResult: null, brokenRuleMessage: null)
		{ }
	}
}
