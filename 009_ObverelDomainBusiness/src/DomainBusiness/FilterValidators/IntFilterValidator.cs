/*
 * Validates an IntFilter with FluentValidation. A null filter skips validation, the Type must be a
 * defined IntMatchType, and Values must hold the number of entries the chosen type needs. Every
 * rule wraps its check in ConditionWithCustomParameters, which on failure fills the message
 * placeholders through SetMessageVariables so the message templates can name the property chain,
 * fields and match types.
 */
using System;
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.FilterValidators
{
	public class IntFilterValidator : AbstractValidator<IntFilter>
	{
		/// <summary>
		/// When a null filter is passed to this validator no validation is required
		/// </summary>
		protected override bool PreValidate(ValidationContext<IntFilter> context, FluentValidation.Results.ValidationResult result)
		{
			// Returning false stops FluentValidation from running any rule, so a null filter
			// produces a result with no errors.
			return context.InstanceToValidate != null;
		}

		public IntFilterValidator()
		{
			#region shared
			RuleFor(filter => filter.Type)
				.Must((filter, values, context) =>
					ConditionWithCustomParameters(filter, context, () =>
						Enum.IsDefined(typeof(IntMatchType), filter.Type)))
				.WithMessage("{PropertyChain} '{Type}' has a range of values which does not include '{TypeValue}'.");

			// The When clause limits this count rule to MatchesAny, which needs one or more
			// values; the next rule needs exactly two for RangeInclusive, such as {1, 5}.
			RuleFor(filter => filter.Values)
				.Must((filter, values, context) =>
					ConditionWithCustomParameters(filter, context, () =>
						values.Count > 0))
				.WithMessage("{PropertyChain} must define at least one number in {Values} when {Type} is set to {MatchAny}")
				.When(filter => filter.Type == IntMatchType.MatchesAny);

			RuleFor(filter => filter.Values)
				.Must((filter, values, context) =>
					ConditionWithCustomParameters(filter, context, () =>
						values.Count == 2))
				.WithMessage("{PropertyChain} must contain two integers in {Values} when {Type} is set to {RangeInclusive}")
				.When(filter => filter.Type == IntMatchType.RangeInclusive);

			// Each call adds a rule requiring exactly one value for that type. The string names a
			// placeholder, so it must match a key appended in SetMessageVariables or the message
			// keeps the raw token.
			AddRuleForSingleValueFilterType(IntMatchType.LessThan, "LessThan");
			AddRuleForSingleValueFilterType(IntMatchType.GreaterThan, "GreaterThan");
			AddRuleForSingleValueFilterType(IntMatchType.LessThanOrEqualTo, "LessThanOrEqual");
			AddRuleForSingleValueFilterType(IntMatchType.GreaterThanOrEqualTo, "GreaterThanOrEqual");
			#endregion shared
		}

		/// <summary>
		/// Add validation rules for single value match types
		/// </summary>
		private void AddRuleForSingleValueFilterType(IntMatchType matchType, string matchTypeVariableName)
		{
			// Doubled braces in the interpolated string become literal braces, so passing
			// "LessThan" yields the placeholder {LessThan}.
			RuleFor(filter => filter.Values)
				.Must((filter, values, context) =>
					ConditionWithCustomParameters(filter, context, () =>
						values.Count == 1))
				.WithMessage($"{{PropertyChain}} must contain one integer in {{Values}} when {{Type}} is set to {{{matchTypeVariableName}}}")
				.When(filter => filter.Type == matchType);
		}

		//For an operation based off different parameters need to use approach listed in remarks section
		//https://fluentvalidation.net/start#setting-validation-messages
		private bool ConditionWithCustomParameters(IntFilter filter, ValidationContext<IntFilter> context, Func<bool> condition)
		{
			// Arguments are appended only when the check fails, which is when the message is
			// formatted.
			var result = condition();
			if (!result)
				SetMessageVariables(context, filter);

			return result;
		}

		private void SetMessageVariables(ValidationContext<IntFilter> context, IntFilter filter)
		{
			//This is the same for all rules
			context.MessageFormatter.AppendArgument("PropertyChain", context.PropertyChain);

			//Field specific Variables
			context.MessageFormatter.AppendArgument("Values", nameof(IntFilter.Values));
			context.MessageFormatter.AppendArgument("Type", nameof(IntFilter.Type));
			// The cast to int lets an undefined value such as 42 still print as its number.
			context.MessageFormatter.AppendArgument("TypeValue", ((int)filter.Type).ToString());
			context.MessageFormatter.AppendArgument("MatchAny", "MatchAny");
			context.MessageFormatter.AppendArgument("RangeInclusive", nameof(IntMatchType.RangeInclusive));
			context.MessageFormatter.AppendArgument("LessThan", nameof(IntMatchType.LessThan));
			context.MessageFormatter.AppendArgument("GreaterThan", nameof(IntMatchType.GreaterThan));
			context.MessageFormatter.AppendArgument("LessThanOrEqual", "LessThanOrEqual");
			context.MessageFormatter.AppendArgument("GreaterThanOrEqual", "GreaterThanOrEqual");
		}
	}
}
