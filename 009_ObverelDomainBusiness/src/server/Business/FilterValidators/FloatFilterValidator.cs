/*
 * Validates a FloatFilter by its Type: the Type must be a defined FloatMatchType member, and the
 * required number of Values depends on that Type. Each count rule is wrapped in a When on one
 * Type, so only the rule for the filter's current Type runs. A failing condition goes through
 * ConditionWithCustomParameters, which fills the message placeholders through SetMessageVariables
 * before the message is formatted.
 */
using FluentValidation;
using FluentValidation.Results;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.FilterValidators;

public class FloatFilterValidator : AbstractValidator<FloatFilter>
{
    /// <summary>
    /// A null instance ends validation here with no failures.
    /// </summary>
    protected override bool PreValidate(ValidationContext<FloatFilter> context, ValidationResult result)
    {
        return context.InstanceToValidate != null;
    }

    public FloatFilterValidator()
    {
        // If Type is an undefined value, such as one cast from 99, this rule fails with TypeValue
        // '99'. No When branch below matches such a Type, so Values goes unchecked.
        RuleFor(filter => filter.Type).Must((filter, values, context) => ConditionWithCustomParameters(filter, context, () => Enum.IsDefined(typeof(FloatMatchType), filter.Type)))
            .WithMessage("{PropertyChain} '{Type}' has a range of values which does not include '{TypeValue}'.");

        //MatchAny allows multiple values, but not ranges (if there is a range as a value for MatchAny, it will not match on the range)
        When(filter => filter.Type == FloatMatchType.MatchAny, () => RuleFor(filter => filter.Values)
                .Must((filter, values, context) => ConditionWithCustomParameters(filter, context, () => values.Count > 0))
                .WithMessage("{PropertyChain} must define at least one number in {Values} when {Type} is set to {MatchAny}"));

        //RangeInclusive requires two values in Values, where index 0 is lower in the range, and 1 is higher in the range
        When(filter => filter.Type == FloatMatchType.RangeInclusive, () => RuleFor(filter => filter.Values)
                .Must((filter, values, context) => ConditionWithCustomParameters(filter, context, () => values.Count == 2))
                .WithMessage("{PropertyChain} must contain two numbers in {Values} when {Type} is set to {RangeInclusive}"));

        //Single value match types check to ensure they have 1 value
        AddRuleForSingleValueFilterType(FloatMatchType.LessThan, "LessThan");
        AddRuleForSingleValueFilterType(FloatMatchType.GreaterThan, "GreaterThan");
        AddRuleForSingleValueFilterType(FloatMatchType.LessThanOrEqual, "LessThanOrEqual");
        AddRuleForSingleValueFilterType(FloatMatchType.GreaterThanOrEqual, "GreaterThanOrEqual");
    }

    /// <summary>
    /// Registers a count-of-one rule for one Type. The name is spliced into the template as a
    /// placeholder, so LessThan gives {LessThan}. It must therefore be one of the argument names
    /// that SetMessageVariables appends.
    /// </summary>
    private void AddRuleForSingleValueFilterType(FloatMatchType matchType, string matchTypeVariableName)
    {
        When(filter => filter.Type == matchType, () => RuleFor(filter => filter.Values)
            .Must((filter, values, context) => ConditionWithCustomParameters(filter, context, () => values.Count == 1))
            .WithMessage("{PropertyChain} must contain one number in {Values} when {Type} is set to {" + matchTypeVariableName + "}"));
    }

    /// <summary>
    /// Runs the condition and, only when it fails, adds the message arguments to this validation's
    /// formatter. The condition reads the filter and values through its own closure.
    /// </summary>
    private bool ConditionWithCustomParameters(FloatFilter filter, ValidationContext<FloatFilter> context, Func<bool> condition)
    {
        bool result = condition();

        if (!result)
        {
            SetMessageVariables(context, filter);
        }

        return result;
    }

    private void SetMessageVariables(ValidationContext<FloatFilter> context, FloatFilter filter)
    {
        context.MessageFormatter.AppendArgument("PropertyChain", context.PropertyChain);
        context.MessageFormatter.AppendArgument("Values", "Values");
        context.MessageFormatter.AppendArgument("Type", "Type");
        // Type is reported as its underlying integer, so an undefined value still prints, for
        // example '99'.
        context.MessageFormatter.AppendArgument("TypeValue", ((int)filter.Type).ToString());
        context.MessageFormatter.AppendArgument("MatchAny", "MatchAny");
        context.MessageFormatter.AppendArgument("RangeInclusive", "RangeInclusive");
        context.MessageFormatter.AppendArgument("LessThan", "LessThan");
        context.MessageFormatter.AppendArgument("GreaterThan", "GreaterThan");
        context.MessageFormatter.AppendArgument("LessThanOrEqual", "LessThanOrEqual");
        context.MessageFormatter.AppendArgument("GreaterThanOrEqual", "GreaterThanOrEqual");
    }
}
