/*
 * Validates a StringFilter with FluentValidation. Type must be a defined StringMatchType, MatchAny
 * needs at least one value with no null or empty strings, and Contains needs exactly one non-empty
 * value. Each rule routes its check through ConditionWithCustomParameters, which fills the message
 * placeholders only when that check fails.
 */
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.Filters.FieldFilters;

using FluentValidation;

namespace Obverel.Domain.Business.FilterValidators
{
    public class StringFilterValidator : AbstractValidator<StringFilter>
    {
        /// <summary>
        /// Returning false here stops every rule, so a null filter yields a result with no errors
        /// rather than one error per rule.
        /// </summary>
        protected override bool PreValidate(
            ValidationContext<StringFilter> context,
            FluentValidation.Results.ValidationResult result)
        {
            // We shouldn't have an invalid value if this isn't set but this
            //i.e. you should be calling `Required(...)` or similar during setup
            return context.InstanceToValidate != null;
        }

        public StringFilterValidator() : base()
        {

            // Enum.IsDefined rejects integers cast to StringMatchType that match no member, and
            // the failing number is reported through the TypeValue placeholder.
            RuleFor(filter => filter.Type)
                .Must(
                    (filter, values, context) =>
                    {
                        return ConditionWithCustomParameters(filter, context, () =>
                        {
                            return Enum.IsDefined(typeof(StringMatchType), filter.Type);
                        });
                    })
                .WithMessage("{PropertyChain} '{Type}' has a range of values which does not include '{TypeValue}'.");

            // This rule and the next both apply to MatchAny: an empty list fails only this one,
            // while ["a", ""] fails only the next.
            RuleFor(filter => filter.Values)
                .Must(
                    (filter, values, context) =>
                    {
                        return ConditionWithCustomParameters(filter, context, () =>
                        {
                            return values.Count >= 1;
                        });
                    })
                .WithMessage("{PropertyChain} must contain at least one non-empty string in {Values} when {Type} is set to {ExactMatch}")
                .When(filter => filter.Type == StringMatchType.MatchAny);

            RuleFor(filter => filter.Values)
                .Must(
                    (filter, values, context) =>
                    {
                        return ConditionWithCustomParameters(filter, context, () =>
                        {
                            return !values.Any(x => x.IsNullOrEmpty());
                        });
                    })
                .WithMessage("{PropertyChain} must not contain any empty or null strings in {Values} when {Type} is set to {ExactMatch}")
                .When(filter => filter.Type == StringMatchType.MatchAny);

            // For Contains, ["a", "b"] fails on the count and [""] fails on the emptiness check,
            // and both give the same message.
            RuleFor(filter => filter.Values)
                .Must(
                    (filter, values, context) =>
                    {
                        return ConditionWithCustomParameters(filter, context, () =>
                        {
                            return values.Count == 1 && !values.FirstOrDefault().IsNullOrEmpty();
                        });
                    })
                .WithMessage("{PropertyChain} must define exactly one non-empty string in {Values} when {Type} is set to {Contains}")
                .When(filter => filter.Type == StringMatchType.Contains);
        }

        /// <summary>
        /// The condition runs first; message arguments are added to the context only when it
        /// returns false, and then the result is passed back to Must.
        /// </summary>
        private bool ConditionWithCustomParameters(StringFilter filter, ValidationContext<StringFilter> context, Func<bool> condition)
        {
            var output = condition.Invoke();

            // We only want to add the custom error message values if the validation test fails
            if (!output)
                SetMessageVariables(context, filter);

            return output;
        }

        private void SetMessageVariables(ValidationContext<StringFilter> context, StringFilter filter)
        {
            context.MessageFormatter.AppendArgument("PropertyChain", context.PropertyChain);
            // The Values and Type placeholders print these literal names rather than anything
            // taken from the filter.
            context.MessageFormatter.AppendArgument("Values", "Values");
            context.MessageFormatter.AppendArgument("Type", "Type");
            context.MessageFormatter.AppendArgument("TypeValue", ((int)filter.Type).ToString());
            // The ExactMatch placeholder is filled with the MatchAny member name, so the messages
            // print MatchAny.
            context.MessageFormatter.AppendArgument("ExactMatch", nameof(StringMatchType.MatchAny));
            context.MessageFormatter.AppendArgument("Contains", nameof(StringMatchType.Contains));
        }
    }
}
