using System;
using System.Threading.Tasks;

using FluentValidation;


namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;

public static class ValidatorsForClaimsAuthorization
{
	/// <summary>
	/// Validate that the provided permission test returns true.
	/// </summary>
	/// <typeparam name="T">Type of object being validated</typeparam>
	/// <typeparam name="TProp">The type of property being validated</typeparam>
	/// <param name="ruleBuilder">Fluent validation rule builder</param>
	/// <param name="permissionCheck">The function to execute (which typically checks a user's permissions)</param>
	/// <param name="propertyName">The name of the property currently being tested (if null, the type name will be used)</param>
	public static IRuleBuilderOptions<T, TProp> UserHasPermission<T, TProp>(
		this IRuleBuilder<T, TProp> ruleBuilder,
		Func<T, Task<bool>> permissionCheck,
		string? propertyName = null)
	{
		// The permission check receives the root object, not the property value, so one rule can
		// test permissions against any part of the request; the property value plays no part.
		return ruleBuilder.MustAsync(async (rootObject, property, context, cancellationToken) =>
		{
			// Replaces the PropertyName placeholder with the caller's label, or with the
			// property's type name when none is given (a string property shows as "String").
			context.MessageFormatter.AppendArgument("PropertyName", propertyName ?? typeof(TProp).Name);
			return await permissionCheck(rootObject);
		}).WithMessage("{PropertyName}: A user is missing a required permission.");
	}

	/// <summary>
	/// Validates that the provided feature check returns true
	/// </summary>
	/// <typeparam name="T">Type of object being validated</typeparam>
	/// <typeparam name="TProp">The type of property being validated</typeparam>
	/// <param name="ruleBuilder">Fluent validation rule builder</param>
	/// <param name="featureCheck">An function to check for an enabled feature</param>
	/// <param name="requiredFeature">The name of the feature being checked (if any)</param>
	public static IRuleBuilderOptions<T, TProp> FeatureIsEnabled<T, TProp>(
		this IRuleBuilder<T, TProp> ruleBuilder,
		Func<Task<bool>> featureCheck,
		string requiredFeature)
	{
		// The feature check takes no arguments, so neither the property nor the root object
		// affects the result; the rule fails only when the feature is off.
		return ruleBuilder.MustAsync(async (rootObject, property, context, cancellationToken) =>
		{
			context.MessageFormatter.AppendArgument("FeatureName", requiredFeature);
			return await featureCheck();
		})
		.WithMessage("{PropertyName}: A feature is not enabled ({FeatureName}).");
	}

	public static IRuleBuilderOptions<T, TProp> FeatureIsEnabled<T, TProp>(
		this IRuleBuilder<T, TProp> ruleBuilder,
		Func<Task<bool>> featureCheck,
		Func<string> requiredFeature)
	{
		return ruleBuilder.MustAsync(async (rootObject, property, context, cancellationToken) =>
		{
			// The name delegate runs on every validation, so a name that changes after the rule is
			// built is still current in the message.
			context.MessageFormatter.AppendArgument("FeatureName", requiredFeature());
			return await featureCheck();
		})
		.WithMessage("{PropertyName}: A feature is not enabled ({FeatureName}).");
	}

	public static IRuleBuilderOptions<T, TProp> FeatureIsEnabledAsync<T, TProp>(
			this IRuleBuilder<T, TProp> ruleBuilder,
			Func<Task<bool>> featureCheck,
			Func<Task<string>> requiredFeature)
	{
		return ruleBuilder.MustAsync(async (rootObject, property, context, cancellationToken) =>
		{
			// The name is awaited before the check, and both calls run on every validation, even
			// when the feature is enabled.
			context.MessageFormatter.AppendArgument("FeatureName", await requiredFeature());
			return await featureCheck();
		})
		.WithMessage("{PropertyName}: A feature is not enabled ({FeatureName}).");
	}

	public static IRuleBuilderOptions<T, TProp> FeatureIsLicensed<T, TProp>(
		this IRuleBuilder<T, TProp> ruleBuilder,
		Func<bool> licenseCheck,
		string? propertyName = null)
	{
		// Uses synchronous Must, so this rule also runs under non-async validation.
		return ruleBuilder.Must((rootObject, property, context) =>
		{
			context.MessageFormatter.AppendArgument("PropertyName", propertyName ?? typeof(TProp).Name);
			return licenseCheck();
		}).WithMessage("{PropertyName}: A feature is not licensed.");
	}
}
