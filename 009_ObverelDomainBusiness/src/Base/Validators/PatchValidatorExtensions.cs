/*
 * Adds When overloads for FluentValidation rules on PatchRequest, so a rule applies only when the
 * request's Path matches a case-insensitive string or satisfies a given predicate.
 */
using FluentValidation;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Base.Validators;

public static class PatchValidatorExtensions
{
    public static IRuleBuilderOptions<PatchRequest, TProperty> When<TProperty>(this IRuleBuilderOptions<PatchRequest, TProperty> ruleBuilder, string match, string? propertyNameOverride = null)
    {
        if(propertyNameOverride is not null)
        {
            // The optional override sets the property name that validation failures report for
            // this rule.
            return ruleBuilder.When(p => p.Path.Equals(match, StringComparison.OrdinalIgnoreCase)).OverridePropertyName(propertyNameOverride);
        }
        return ruleBuilder.When(p => p.Path.Equals(match, StringComparison.OrdinalIgnoreCase));
    }

    public static IRuleBuilderOptions<PatchRequest, TProperty> When<TProperty>(this IRuleBuilderOptions<PatchRequest, TProperty> ruleBuilder, Func<string, bool> pathMatcher) 
        => ruleBuilder.When(p => pathMatcher(p.Path));    
}
