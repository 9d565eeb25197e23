/*
 * Validates an int-id collection reference filter: Iid goes to the injected int filter validator,
 * and Type must be a defined CollectionMatchType value. The Type rule runs its check through a
 * helper that fills the message placeholders only when the check fails, before FluentValidation
 * formats the error.
 */
using System;
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;

namespace Obverel.Domain.Business.FilterValidators
{
	public class ReferencedEntityIntIdCollectionFilterValidator : AbstractValidator<ReferencedEntityIntIdCollectionFilter>
	{
		public ReferencedEntityIntIdCollectionFilterValidator(IValidator<IntFilter> intFilterValidator)
		{
			RuleFor(t => t.Iid).SetValidator(intFilterValidator);

			// Enum.IsDefined fails for an integer cast to CollectionMatchType that matches no
			// named member, so such a value is rejected here.
			RuleFor(filter => filter.Type)
				.Must((filter, values, context) =>
					ConditionWithCustomParameters(filter, context, () =>
						Enum.IsDefined(typeof(CollectionMatchType), filter.Type)))
				.WithMessage("{PropertyChain} '{Type}' has a range of values which does not include '{TypeValue}'.");
		}

		//For an operation based off different parameters need to use approach listed in remarks section
		//https://fluentvalidation.net/start#setting-validation-messages
		private bool ConditionWithCustomParameters(ReferencedEntityIntIdCollectionFilter filter,
			ValidationContext<ReferencedEntityIntIdCollectionFilter> context, Func<bool> condition)
		{
			var result = condition();
			// Arguments are appended only on failure, because the message is formatted only when
			// the rule fails.
			if (!result)
				SetMessageVariables(context, filter);

			return result;
		}

		private void SetMessageVariables(ValidationContext<ReferencedEntityIntIdCollectionFilter> context,
			ReferencedEntityIntIdCollectionFilter filter)
		{
			//This is the same for all rules
			context.MessageFormatter.AppendArgument("PropertyChain", context.PropertyChain);

			//Field specific Variables
			context.MessageFormatter.AppendArgument("Type", nameof(ReferencedEntityIntIdCollectionFilter.Type));
			// The raw integer is used, since an undefined value has no member name to show in the
			// message.
			context.MessageFormatter.AppendArgument("TypeValue", ((int)filter.Type).ToString());
			context.MessageFormatter.AppendArgument("AllMatching", nameof(CollectionMatchType.AllMatching));
			context.MessageFormatter.AppendArgument("AtLeastOneMatching", nameof(CollectionMatchType.AtLeastOneMatching));
			context.MessageFormatter.AppendArgument("OnlyMatching", nameof(CollectionMatchType.OnlyMatching));
		}
	}
}
