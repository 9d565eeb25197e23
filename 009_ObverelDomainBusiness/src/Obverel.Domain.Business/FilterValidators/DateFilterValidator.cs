/*
 * Validates a DateFilter in two layers: Type must be a named DateMatchType member, and the number
 * of dates in Values must fit that Type. MatchAny needs at least one date and CustomRange exactly
 * two. HasValue, IsEmpty and the twelve relative ranges such as Today or LastYear need none. Each
 * Must check runs through one helper, which appends the message arguments only when the check
 * fails.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.FilterValidators
{
	public class DateFilterValidator : AbstractValidator<DateFilter>
	{
		/// <summary>
		/// Lists the relative ranges that carry no dates of their own. PredefinedRangeCondition
		/// reads it only when a filter is validated.
		/// </summary>
		private readonly DateMatchType[] _predefinedRangeTypes;
		/// <summary>
		/// Returning false stops validation, so a null filter yields a result with no failures.
		/// </summary>
		protected override bool PreValidate(ValidationContext<DateFilter> context, FluentValidation.Results.ValidationResult result)
		{
			return context.InstanceToValidate is not null;
		}
		public DateFilterValidator()
		{
			// A Type outside the enum matches none of the When conditions below, so an undefined
			// Type fails only this rule.
			RuleFor(filter => filter.Type)
				.Must(ConditionWithCustomParameters)
				.WithMessage("{PropertyChain} '{Values}' has a range of values which does not include '{TypeValue}'.");

			RuleFor(filter => filter.Values)
				.Must(HasAtLeastOneValue)
				.When(filter => filter.Type is DateMatchType.MatchAny)
				.WithMessage("{PropertyChain} '{Values}' has a range of values which does not include '{TypeValue}'.");

			RuleFor(filter => filter.Values)
				.Must(HasNoValuesForHasValue)
				.When(filter => filter.Type is DateMatchType.HasValue)
				.WithMessage("{PropertyChain} '{Values}' has a range of values which does not include '{TypeValue}'.");


			RuleFor(filter => filter.Values)
				.Must(HasNoValuesForIsEmpty)
				.When(filter => filter.Type is DateMatchType.IsEmpty)
				.WithMessage("{PropertyChain} '{Values}' has a range of values which does not include '{TypeValue}'.");

			// For example, CustomRange with a single date gives Count 1, so the check fails and
			// the message reports the Type's integer value.
			RuleFor(filter => filter.Values)
				.Must(HasTwoValues)
				.When(filter => filter.Type is DateMatchType.CustomRange)
				.WithMessage("{PropertyChain} '{Values}' has a range of values which does not include '{TypeValue}'.");

			RuleFor(filter => filter.Values)
				.Must(HasNoValuesForPredefinedRange)
				.When(PredefinedRangeCondition)
				.WithMessage("{PropertyChain} '{Values}' has a range of values which does not include '{TypeValue}'.");

			// Filling this array after the rules is harmless, because the When delegate reads it
			// only during validation, never in the constructor.
			_predefinedRangeTypes = new[]
			{
				DateMatchType.Today, DateMatchType.Tomorrow, DateMatchType.Yesterday, DateMatchType.ThisWeek,
				DateMatchType.NextWeek, DateMatchType.LastWeek, DateMatchType.ThisMonth, DateMatchType.NextMonth,
				DateMatchType.LastMonth, DateMatchType.ThisYear, DateMatchType.NextYear, DateMatchType.LastYear
			};
		}

		private bool ConditionWithCustomParameters(DateFilter filter, DateMatchType values,
			ValidationContext<DateFilter> context)
		{
			return ConditionWithCustomParameters(filter, context, () => Enum.IsDefined(typeof(DateMatchType), filter.Type));
		}

		private bool HasAtLeastOneValue(DateFilter filter, List<DateTime> values,
			ValidationContext<DateFilter> context)
		{
			return ConditionWithCustomParameters(filter, context, () => values.Count >= 1);
		}

		private bool HasNoValuesForHasValue(DateFilter filter, List<DateTime> values,
			ValidationContext<DateFilter> context)
		{
			return ConditionWithCustomParameters(filter, context, () => values.Count == 0);
		}

		private bool HasNoValuesForIsEmpty(DateFilter filter, List<DateTime> values,
			ValidationContext<DateFilter> context)
		{
			return ConditionWithCustomParameters(filter, context, () => values.Count == 0);
		}

		private bool HasTwoValues(DateFilter filter, List<DateTime> values,
			ValidationContext<DateFilter> context)
		{
			return ConditionWithCustomParameters(filter, context, () => values.Count == 2);
		}

		private bool HasNoValuesForPredefinedRange(DateFilter filter, List<DateTime> values,
			ValidationContext<DateFilter> context)
		{
			return ConditionWithCustomParameters(filter, context, () => values.Count == 0);
		}

		private bool PredefinedRangeCondition(DateFilter filter)
		{
			return _predefinedRangeTypes.Contains(filter.Type);
		}

		/// <summary>
		/// Runs the check and records the message arguments on the context only on failure, so
		/// formatting the failed rule's message sees them.
		/// </summary>
		private bool ConditionWithCustomParameters(DateFilter filter, ValidationContext<DateFilter> context,
			Func<bool> condition)
		{
			var conditionValidated = condition();
			if (!conditionValidated)
				SetMessageVariables(context, filter);
			return conditionValidated;
		}

		private void SetMessageVariables(ValidationContext<DateFilter> context,
			DateFilter filter)
		{
			context.MessageFormatter.AppendArgument("PropertyChain", context.PropertyChain);
			context.MessageFormatter.AppendArgument("Values", "Values");
			context.MessageFormatter.AppendArgument("Type", "Type");
			// TypeValue is the integer value of Type, not its name, so the message shows a number.
			context.MessageFormatter.AppendArgument("TypeValue", ((int)filter.Type).ToString());
			context.MessageFormatter.AppendArgument("ExactMatch", "MatchAny");
			context.MessageFormatter.AppendArgument("HasValue", "HasValue");
			context.MessageFormatter.AppendArgument("IsEmpty", "IsEmpty");
			context.MessageFormatter.AppendArgument("CustomRange", "CustomRange");
			context.MessageFormatter.AppendArgument("PredefinedRange", "a Predefined Range");
		}
	}
}
