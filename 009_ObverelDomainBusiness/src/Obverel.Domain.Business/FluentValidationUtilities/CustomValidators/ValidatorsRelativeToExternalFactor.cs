using FluentValidation;
using System.Linq.Expressions;
using System.Reflection;

namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;

/// <summary>
/// Provides static methods for validating against external factors
/// </summary>
public static class ValidatorsRelativeToExternalFactor
{
    /// <summary>
    /// Validates that a predicate is true
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TProp"></typeparam>
    /// <param name="ruleBuilder">The FluentValidation rule builder</param>
    /// <param name="predicate">The predicate to check</param>
    /// <param name="message">A message describing the external condition</param>
    /// <returns></returns>
    public static IRuleBuilderOptions<T, TProp> MustBeTrueAsync<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder,
        Func<Task<bool>> predicate, string message)
    {
        return ruleBuilder
            .MustAsync(async (rootObject, property, context, cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("DependsOnProperty", message);
                return await predicate();
            })
            .WithMessage("{PropertyName} must be set when {DependsOnProperty} is set");
    }

    /// <summary>
    /// Validates that a property is required when another given property is set
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TProp"></typeparam>
    /// <param name="ruleBuilder">The FluentValidation rule builder</param>
    /// <param name="predicate">An expression specifying the external property to check</param>
    /// <returns></returns>
    public static IRuleBuilderOptions<T, TProp> IsRequiredWith<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, Expression<Func<T, string>> predicate)
    {
        return ruleBuilder
            .NotEmpty()
            .Unless((o, context) =>
            {
                context.MessageFormatter.AppendArgument("DependsOnProperty", GetMemberName(predicate));
                return string.IsNullOrWhiteSpace(predicate.Compile().Invoke(o));
            }, ApplyConditionTo.CurrentValidator)
            .WithMessage("{PropertyName} must be set when {DependsOnProperty} is set");
    }

    private static string GetMemberName<T>(Expression<Func<T, string>> expression)
    {
        var givenType = typeof(T);
        if (expression.Body is not MemberExpression memberExpression)
        {
            throw new ArgumentException($"Expression '{expression}' refers to a method, not a property.");
        }

        if (memberExpression.Member is not PropertyInfo propertyInfo)
        {
            throw new ArgumentException($"Expression '{expression}' refers to a field, not a property.");
        }

        if (givenType != propertyInfo.ReflectedType &&
            (propertyInfo.ReflectedType == null || !givenType.IsSubclassOf(propertyInfo.ReflectedType)))
        {
            throw new ArgumentException(
                $"Expression '{expression}' refers to a property that is not from type {givenType}.");
        }

        return propertyInfo.Name;
    }
}
