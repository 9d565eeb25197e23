/*
 * Validates an EnumFilter<T>: its Type must be a defined EnumMatchType member, and its Values list
 * must be non-null, non-empty and hold only defined members of T. A null filter is skipped before
 * any rule runs. When the Type check fails, a helper adds the placeholder values that its error
 * message needs.
 */
using FluentValidation;
using FluentValidation.Results;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.FilterValidators;

public class EnumFilterValidator<T> : AbstractValidator<EnumFilter<T>> where T : Enum
{
    /// <summary>
    /// Returning false for a null instance stops FluentValidation before any rule runs, so a null
    /// filter yields no failures instead of an exception.
    /// </summary>
    protected override bool PreValidate(ValidationContext<EnumFilter<T>> context, ValidationResult result)
    {
        return context.InstanceToValidate != null;
    }

    public EnumFilterValidator()
    {
        //AllowedValues for type which match type will match against to validate against EnumMatchType           
        When(filter => filter != null, () =>
        {
            RuleFor(filter => filter.Type).Must((filter, values, context) => ConditionWithCustomParameters(filter, context, () => Enum.IsDefined(typeof(EnumMatchType), filter.Type)))
                .WithMessage("{PropertyChain} '{Type}' has a range of values which does not include '{Values}'.");

            //List of values is required
            RuleFor(filter => filter.Values).NotNull().NotEmpty().ForEach(v=> 
            {
                // Each element is checked on its own, so a list holding one defined member and one
                // undefined cast value fails only for the second element.
                v.Must((i,value, context) => Enum.IsDefined(typeof(T),value))
                .WithMessage("{PropertyName} has a range of values which does not include {PropertyValue}.");
            });
        });
    }

    private bool ConditionWithCustomParameters(EnumFilter<T> filter, ValidationContext<EnumFilter<T>> context, Func<bool> condition)
    {
        bool result = condition();

        if (!result)
        {
            SetMessageVariables(context, filter);
        }

        return result;
    }

    private void SetMessageVariables(ValidationContext<EnumFilter<T>> context, EnumFilter<T> filter)
    {
        context.MessageFormatter.AppendArgument("PropertyChain", context.PropertyChain);
        context.MessageFormatter.AppendArgument("Type", "Type");
        context.MessageFormatter.AppendArgument("Values", filter.Values?.ToString());
        context.MessageFormatter.AppendArgument("MatchAny", "MatchAny");
    }
}
