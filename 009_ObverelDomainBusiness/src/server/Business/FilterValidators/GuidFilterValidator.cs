/*
 * Validates a GuidFilter: Type must be a defined GuidMatchType member, MatchAny needs at least one
 * Guid in Values, and HasValue needs an empty Values list. A null filter is skipped, and failing
 * conditions fill the message placeholders through SetMessageVariables.
 */
using FluentValidation;
using FluentValidation.Results;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.FilterValidators;

public class GuidFilterValidator : AbstractValidator<GuidFilter>
{
    /// <summary>
    /// Returning false skips every rule, so a null filter passes with no failures.
    /// </summary>
    protected override bool PreValidate(ValidationContext<GuidFilter> context, ValidationResult result)
    {
        return context.InstanceToValidate != null;
    }

    public GuidFilterValidator()
    {
        
        // An undefined Type fails here and matches neither When branch below. Types other than
        // MatchAny and HasValue place no rule on Values.
        RuleFor(filter => filter.Type).Must((filter, values, context) => ConditionWithCustomParameters(filter, context, () => Enum.IsDefined(typeof(GuidMatchType), filter.Type)))
            .WithMessage("{PropertyChain} '{Type}' has a range of values which does not include '{TypeValue}'.");

        //MatchAny requires at least one value in the list which represents external IDs
        When(filter => filter.Type == GuidMatchType.MatchAny, () => RuleFor(filter => filter.Values)
                .Must((filter, values, context) => ConditionWithCustomParameters(filter, context, () => values.Count > 0))
                .WithMessage("{PropertyChain} must define at least one Guid in {Values} when {Type} is set to {MatchAny}"));

        //HasValue requires 0 values in the list which represents external IDs
        When(filter => filter.Type == GuidMatchType.HasValue, () => RuleFor(filter => filter.Values)
                .Must((filter, values, context) => ConditionWithCustomParameters(filter, context, () => values.Count == 0))
                .WithMessage("{PropertyChain} must not define any Guids in {Values} when {Type} is set to {HasValue}"));

    }

    /// <summary>
    /// Arguments are appended only when the condition fails. For example, HasValue with two Guids
    /// gives the chain followed by 'must not define any Guids in Values when Type is set to
    /// HasValue'.
    /// </summary>
    private bool ConditionWithCustomParameters(GuidFilter filter, ValidationContext<GuidFilter> context, Func<bool> condition)
    {
        bool result = condition();

        if (!result)
        {
            SetMessageVariables(context, filter);
        }

        return result;
    }

    private void SetMessageVariables(ValidationContext<GuidFilter> context, GuidFilter filter)
    {
        context.MessageFormatter.AppendArgument("PropertyChain", context.PropertyChain);
        context.MessageFormatter.AppendArgument("Values", "Values");
        context.MessageFormatter.AppendArgument("Type", "Type");
        context.MessageFormatter.AppendArgument("TypeValue", ((int)filter.Type).ToString());
        context.MessageFormatter.AppendArgument("MatchAny", "MatchAny");
        context.MessageFormatter.AppendArgument("HasValue", "HasValue");
    }
}
