/*
 * Validates a BooleanFilter: its Type must be a named BooleanMatchType member. On failure, the
 * message is filled with the property chain, the literal name Type and the raw integer value.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.FilterValidators
{
	public class BooleanFilterValidator : AbstractValidator<BooleanFilter>
	{
		/// <summary>
		/// Returning false stops validation, so a null filter yields a result with no failures.
		/// </summary>
		protected override bool PreValidate(ValidationContext<BooleanFilter> context, FluentValidation.Results.ValidationResult result)
		{
			return context.InstanceToValidate is not null;
		}

		public BooleanFilterValidator()
		{
			RuleFor(filter => filter.Type)
				.Must(ConditionWithCustomParameters)
				.WithMessage("{PropertyChain} '{Type}' has a range of values which does not include '{TypeValue}'.");
		}
		private bool ConditionWithCustomParameters(BooleanFilter filter, BooleanMatchType values,
			ValidationContext<BooleanFilter> context)
		{
			// Enum.IsDefined rejects an integer cast to BooleanMatchType that matches no named
			// member.
			return ConditionWithCustomParameters(filter, context, () => Enum.IsDefined(typeof(BooleanMatchType), filter.Type));
		}

		private bool ConditionWithCustomParameters(BooleanFilter filter, ValidationContext<BooleanFilter> context,
			Func<bool> condition)
		{
			var conditionValidated = condition();
			if (!conditionValidated)
				SetMessageVariables(context, filter);
			return conditionValidated;
		}

		private void SetMessageVariables(ValidationContext<BooleanFilter> context,
			BooleanFilter filter)
		{
			context.MessageFormatter.AppendArgument("PropertyChain", context.PropertyChain);
			context.MessageFormatter.AppendArgument("Type", "Type");
			// These arguments are appended only when the check fails, so passing filters leave the
			// formatter untouched.
			context.MessageFormatter.AppendArgument("TypeValue", ((int)filter.Type).ToString());
		}
	}
}
