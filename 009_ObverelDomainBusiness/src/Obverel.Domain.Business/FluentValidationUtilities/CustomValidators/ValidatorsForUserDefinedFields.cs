using FluentValidation;
using FluentValidation.Validators;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;

/// <summary>
/// Provides static methods for validating user-defined field values and filters.
/// </summary>
public static class ValidatorsForUserDefinedFields
{
    /// <summary>
    /// The Maximum Length for User defined fields of type text.
    /// </summary>
    /// <typeparam name="T">The type of object being validated by FluentValidation</typeparam>
    /// <param name="ruleBuilder">The FluentValidation rule builder</param>
    /// <param name="length">The maximum encoded length to check for</param>
    /// <param name="encoder">An Encoder to use when encoding user defined field values</param>
    /// <returns>The rule builder is returned for chaining</returns>
    public static IRuleBuilderOptions<T, IEnumerable<UserDefinedFieldValue>> MaximumLengthForTextFieldsWhenEncoded<T>(
        this IRuleBuilder<T, IEnumerable<UserDefinedFieldValue>> ruleBuilder,
        int length,
        Encoder encoder)
    {
        return ruleBuilder.Must((rootObject, userDefinedFieldValues, context) =>
            {
                if (userDefinedFieldValues.IsNullOrEmpty() || userDefinedFieldValues.OfType<TextUserDefinedFieldValue>().IsNullOrEmpty())
                {
                    return true;
                }
                foreach (var textUdfValue in userDefinedFieldValues.OfType<TextUserDefinedFieldValue>())
                {
                    var encodedValue = encoder.Encode(textUdfValue.Value);
                    if (encodedValue.Length > length)
                    {
                        context.AddFailure($"The value provided for User defined field with id {textUdfValue.Id} ({textUdfValue.Value}) would exceed maximum length of {length}");
                    }
                }

                return true;
            }
        );
    }

    /// <summary>
    /// Provides validation logic to ensure that a UDF filter matches the expected UDF definition type for the specified
    /// filter and value types.
    /// </summary>
    /// <remarks>This method is typically used in model validation pipelines to enforce that a filter
    /// referencing a user-defined field (UDF) corresponds to a valid and active UDF definition of the expected type. It
    /// enables consistent validation across different filter and value type combinations, improving error reporting for
    /// incorrect UDF references.
    ///</remarks>
    /// <typeparam name="TMatchType">The type used for matching within the filter.</typeparam>
    /// <typeparam name="TValueType">The type of the value associated with the filter.</typeparam>
    /// <typeparam name="TFilter">The type of the base field filter, which must inherit from BaseFieldFilter<TValueType, TMatchType>.</typeparam>
    /// <typeparam name="TUdfFilter">The type of the UDF filter, which must implement IUdfFilter.</typeparam>
    /// <param name="ruleBuilder">The rule builder to which the validation rule will be added. This parameter is used to chain additional validation rules as needed.</param>
    /// <param name="udfDefinitions">A lazily loaded collection of UDF definitions that are active and eligible for validation.</param>
    /// <param name="typeId">The expected UDF type identifier that the filter must map to.</param>
    /// <returns>An options object for further configuration of the validation rule, allowing method chaining.</returns>
    public static IRuleBuilderOptions<TUdfFilter, int> MustMapToTheCorrectUdfType<TMatchType, TValueType, TFilter, TUdfFilter>(
        this IRuleBuilderInitial<TUdfFilter, int> ruleBuilder,
        Lazy<Task<IEnumerable<UdfDefinition>>> udfDefinitions,
        UdfType typeId)
        where TFilter : BaseFieldFilter<TValueType, TMatchType>
        where TUdfFilter : IUdfFilter
    {
        return ruleBuilder.MustAsync(async (filter, id, context, token) =>
        {
            context.MessageFormatter.AppendArgument("Filter", typeof(TFilter).Name);
            context.MessageFormatter.AppendArgument("Type", typeId);

            return (await udfDefinitions.Value)
                .FirstOrDefault(udf => udf.Id == id && udf.Type == typeId) != null;
        })
            .WithMessage("You entered a {Filter}, but the Id you entered ({PropertyValue}) does not correspond to an active {Type} field.")
            .When(filter => filter is UdfFilter<TValueType, TMatchType>);
    }

    /// <summary>
    /// Adds a rule to ensure that the UDF value's Id matches an active UDF.
    /// </summary>
    /// <param name="ruleBuilder">The FluentValidation rule builder.</param>
    /// <param name="udfDefinitions">The active UDF definitions</param>
    /// <returns>The <see cref="IRuleBuilder{T,TProperty}"/> instance to allow chaining.</returns>
    public static IRuleBuilderOptions<UserDefinedFieldValue, UserDefinedFieldValue> MustBeValidUdfForEntity(
        this IRuleBuilderInitial<UserDefinedFieldValue, UserDefinedFieldValue> ruleBuilder,
        Lazy<Task<IEnumerable<UdfDefinition>>> udfDefinitions)
    {
        return ruleBuilder
            .Cascade(CascadeMode.Stop)
            .MustAsync(async (udf, value, udfContext, cancellationToken) => 
            {
                udfContext.MessageFormatter.AppendArgument("UdfId", udf.Id);
                udfContext.MessageFormatter.AppendArgument("PropertyName", "Id");
                return (await udfDefinitions.Value).Any(d => d.Id == udf.Id);
            })
            .WithMessage("UDF Id {UdfId} does not match an existing Id")
            .MustAsync(async (udf, value, udfContext, cancellationToken) =>
            {
                // We've already ensured that the UDF Definitions contains this Udf Id
                udfContext.MessageFormatter.AppendArgument("UdfId", udf.Id);
                udfContext.MessageFormatter.AppendArgument("PropertyName", "Value");
                var udfDefinition = (await udfDefinitions.Value).Single(d => d.Id == udf.Id);
                switch (udfDefinition.Type)
                {
                    case UdfType.Date:
                        udfContext.MessageFormatter.AppendArgument("UdfType", "Date");
                        return udf is DateUserDefinedFieldValue;
                    case UdfType.Text:
                        udfContext.MessageFormatter.AppendArgument("UdfType", "Text");
                        return udf is TextUserDefinedFieldValue textUdf && !string.IsNullOrWhiteSpace(textUdf.Value);
                    case UdfType.List:
                        udfContext.MessageFormatter.AppendArgument("UdfType", "List");
                        return udfDefinition is ListUdfDefinition listDefinition && listDefinition.Options.Any(o => o.Id == (udf as ListUserDefinedFieldValue)?.Value);
                    default:
                        return true;
                }
            })
            .WithMessage("UDF value for Id {UdfId} is not valid for a {UdfType}");
    }

    private static string GetUdfTypeName(UserDefinedFieldValue udf)
    {
        if (udf is DateUserDefinedFieldValue)
        {
            return "Date";
        }

        if (udf is TextUserDefinedFieldValue)
        {
            return "Text";
        }

        if (udf is ListUserDefinedFieldValue)
        {
            return "List";
        }

        return "";
    }

    /// <summary>
    /// Defines a validation rule that ensures the user defined field values contain valid data.
    /// </summary>
    /// <remarks>This method is typically used in conjunction with FluentValidation to enforce business rules on user defined fields. The rule leverages the
    /// provided lazy task to load UDF definitions on demand, allowing for minimal performance overhead when validation
    /// is not triggered.</remarks>
    /// <typeparam name="T">The type of the object being validated by the rule builder.</typeparam>
    /// <param name="ruleBuilder">The rule builder to which the UDF validation rule will be applied. Cannot be null.</param>
    /// <param name="udfDefinitionsRetriever">A lazily-evaluated task that asynchronously retrieves the collection of user defined field definitions. This enables
    /// deferred loading of UDF definitions only when required by the validation process.</param>
    /// <returns>An IRuleBuilderOptions<T, IEnumerable<UserDefinedFieldValue>> instance that can be used to further configure
    /// the validation rule or chain additional rules.</returns>
    public static IRuleBuilderOptions<T, IEnumerable<UserDefinedFieldValue>> MustBeValidUdfValues<T>(this IRuleBuilderInitial<T, IEnumerable<UserDefinedFieldValue>> ruleBuilder,
        Lazy<Task<IEnumerable<UdfDefinition>>> udfDefinitionsRetriever)
    {
        return ruleBuilder
            .Cascade(CascadeMode.Stop)
            .MustAsync(
                async (givenObject, udfValuesToValidate, udfContext, cancellationToken) =>
                {
                    if (udfValuesToValidate == null)
                    {
                        return true;
                    }
                    var userDefinedFields = await udfDefinitionsRetriever.Value;

                    foreach (var userDefinedFieldValue in udfValuesToValidate)
                    {
                        EnsureValueIsValidGivenUserDefinedFieldDefinitions(userDefinedFields, userDefinedFieldValue, udfContext);
                    }

                    return true;
                });
    }

    private static void EnsureValueIsValidGivenUserDefinedFieldDefinitions<T>(IEnumerable<UdfDefinition> definedUdfs, UserDefinedFieldValue givenUdfValue,
        ValidationContext<T> udfContext)
    {
        var foundUdf = definedUdfs.Any(d => d.Id == givenUdfValue.Id);
        if (!foundUdf)
        {
            udfContext.AddFailure($"User defined field with id {givenUdfValue.Id} not found");
            return;
        }

        EnsureValidValueForType(definedUdfs, givenUdfValue, udfContext);
    }

    private static void EnsureValidValueForType<T>(IEnumerable<UdfDefinition> definedUdfs, UserDefinedFieldValue givenUdfValue,
        ValidationContext<T> udfContext)
    {
        var udfDefinition = definedUdfs.FirstOrDefault(d => d.Id == givenUdfValue.Id);

        if (udfDefinition.Type == UdfType.Date)
        {
            EnsureValidDateValue(givenUdfValue, udfContext);
        }

        if (udfDefinition.Type == UdfType.Text)
        {
            EnsureValidTextValue(givenUdfValue, udfContext);
        }

        if (udfDefinition.Type == UdfType.List)
        {
            EnsureValidListValue(givenUdfValue, udfContext, udfDefinition);
        }
    }

    private static void EnsureValidDateValue<T>(UserDefinedFieldValue givenUdfValue, ValidationContext<T> udfContext)
    {
        var foundUdfValue = givenUdfValue as DateUserDefinedFieldValue;
        if (foundUdfValue is null)
        {
            udfContext.AddFailure($"User defined field with id {givenUdfValue.Id} is defined as a Date field but provided as a {GetUdfTypeName(givenUdfValue)} value");
        }
    }

    private static void EnsureValidListValue<T>(UserDefinedFieldValue givenUdfValue, ValidationContext<T> udfContext, UdfDefinition givenDefinition)
    {
        var foundUdfValue = givenUdfValue as ListUserDefinedFieldValue;
        if (foundUdfValue is null)
        {
            udfContext.AddFailure($"User defined field with id {givenUdfValue.Id} is defined as a List field but provided as a {GetUdfTypeName(givenUdfValue)} value");
        }
        else
        {
            EnsureValueIsListOption(givenDefinition, givenUdfValue, udfContext);
        }
    }

    private static void EnsureValueIsListOption<T>(UdfDefinition givenDefinition, UserDefinedFieldValue givenUdfValue, ValidationContext<T> udfContext)
    {
        var listDefinition = (givenDefinition as ListUdfDefinition);
        var foundOption = listDefinition.Options.Any(o => o.Id == (givenUdfValue as ListUserDefinedFieldValue).Value);
        if (!foundOption)
        {
            udfContext.AddFailure($"The value {(givenUdfValue as ListUserDefinedFieldValue).Value} does not match any options for User Defined Field {givenDefinition.Id}");
        }
    }

    private static void EnsureValidTextValue<T>(UserDefinedFieldValue givenUdfValue, ValidationContext<T> udfContext)
    {
        var foundUdfValue = givenUdfValue as TextUserDefinedFieldValue;
        if (foundUdfValue is null)
        {
            udfContext.AddFailure($"User defined field with id {givenUdfValue.Id} is defined as a Text field but provided as a {GetUdfTypeName(givenUdfValue)} value");
        }
    }
}
