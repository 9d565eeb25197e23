using FluentValidation;
using FluentValidation.Validators;

namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;

/// <summary>
/// Provides reusable validation rules for uniqueness constraints.
/// </summary>
public static class ValidatorsForUniqueness
{
    /// <summary>
    /// Adds an asynchronous validation rule to ensure the value is unique across a specified context or collection.
    /// </summary>
    /// <remarks>This method allows integrating uniqueness checks into FluentValidation rule chains,
    /// enabling asynchronous validation scenarios such as database lookups or external service calls to determine
    /// uniqueness. The error message for failed validation uses the property name or type name in its display.
    /// </remarks>
    /// <typeparam name="T">The type of the object containing the property to be validated.</typeparam>
    /// <typeparam name="TProp">The type of the property being validated for uniqueness.</typeparam>
    /// <param name="ruleBuilder">The rule builder instance to which the uniqueness validation rule will be added. Cannot be null.</param>
    /// <param name="uniqueCheck">A function that asynchronously determines whether the property value is unique. The function receives the property
    /// value and returns a task that resolves to <see langword="true"/> if the value is unique; otherwise, <see
    /// langword="false"/>. Cannot be null.</param>
    /// <param name="propertyName">An optional name used in the validation error message. If not specified, the type name of the property is used
    /// as the message placeholder.</param>
    /// <returns>An <see cref="IRuleBuilderOptions{T, TProp}"/> instance that can be used to further configure the validation rule
    /// or chain additional rules.</returns>
    public static IRuleBuilderOptions<T, TProp> IsUnique<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, Func<TProp, Task<bool>> uniqueCheck, string propertyName = null)
    {
        return ruleBuilder
            .MustAsync((rootObject, property, context, cancellationToken) =>
            {
                context.MessageFormatter.AppendArgument("PropertyName", propertyName ?? typeof(TProp).Name);
                return uniqueCheck(property);
            })
            .WithMessage("{PropertyName} must be unique");
    }

    /// <summary>
    /// Adds an asynchronous uniqueness validation rule to the specified rule builder, ensuring that the property value
    /// is unique according to the provided uniqueness check.
    /// </summary>
    /// <remarks>This method allows you to enforce custom uniqueness constraints asynchronously, which is
    /// useful when validating against external data sources such as a database. The validation message uses the property
    /// name in its error message.</remarks>
    /// <typeparam name="T">The type of the object being validated.</typeparam>
    /// <typeparam name="TProp">The type of the property to validate for uniqueness.</typeparam>
    /// <param name="ruleBuilder">The rule builder to which the uniqueness validation rule will be added. Cannot be null.</param>
    /// <param name="uniqueCheck">An asynchronous function that takes the root object and the property value as input and returns a task indicating
    /// whether the property value is unique. The function receives the validated object and the property value. Cannot
    /// be null.</param>
    /// <param name="propertyName">Not used by this overload; the error message uses the validated property's name.</param>
    /// <returns>An IRuleBuilderOptions<T, TProp> instance that can be used to further configure the validation rule.</returns>
    public static IRuleBuilderOptions<T, TProp> IsUnique<T, TProp>(this IRuleBuilder<T, TProp> ruleBuilder, Func<T, TProp, Task<bool>> uniqueCheck, string propertyName = null)
    {
        return ruleBuilder
            .MustAsync((rootObject, property, context, cancellationToken) => uniqueCheck(rootObject, property))
            .WithMessage("{PropertyName} must be unique");
    }

    /// <summary>
    /// Adds a validation rule to ensure that the collection contains only distinct values.
    /// </summary>
    /// <remarks>The validation is performed synchronously and checks for duplicate integer values within the
    /// collection. If the collection is null, the rule fails. This rule does not perform deep equality checks for
    /// complex objects.</remarks>
    /// <typeparam name="T">The type of the object containing the collection to be validated.</typeparam>
    /// <typeparam name="TProp">The type of the collection property being validated. Must implement IEnumerable<int>.</typeparam>
    /// <param name="ruleBuilder">The rule builder to which the distinct collection validation rule will be added.</param>
    /// <param name="condition">An optional function that determines whether the validation should be applied. If null, the validation is always
    /// applied.</param>
    /// <returns>An IRuleBuilderOptions<T, TProp> instance that can be used to further configure the validation rule.</returns>
    public static IRuleBuilderOptions<T, TProp> CollectionIsDistinct<T, TProp>(
        this IRuleBuilder<T, TProp> ruleBuilder,
        Func<T, bool> condition = null)
        where TProp : IEnumerable<int>
    {
        if (condition == null)
        {
            return ruleBuilder
                .Must((rootObject, property, context) => AddDistinctCollectionRule(property))
                .WithMessage("{PropertyName} must contain distinct values.");
        }

        return ruleBuilder
            .Must(list => AddDistinctCollectionRule(list))
            .When(condition)
            .WithMessage("{PropertyName} must contain distinct values.");
    }

    private static bool AddDistinctCollectionRule(IEnumerable<int> collection)
    {
        if (collection == null)
        {
            return false;
        }

        return !collection.GroupBy(x => x).Any(g => g.Count() > 1);
    }
}
