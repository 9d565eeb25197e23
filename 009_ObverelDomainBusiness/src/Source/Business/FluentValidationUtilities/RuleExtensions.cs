using System;
using System.Threading.Tasks;

using FluentValidation;

namespace Obverel.Domain.Business.FluentValidationUtilities;

public static class RuleExtensions
{
	/// <summary>
	/// Defines a custom validation rule usinga delegate, where you can manually add failures to the context.
	/// </summary>
	/// <typeparam name="T">Type of object being validated</typeparam>
	/// <typeparam name="TProperty">Type of property being validated</typeparam>
	/// <param name="ruleBuilder">Rule builder</param>
	/// <param name="action">Action that implements the custom rule</param>
	public static IRuleBuilderOptionsConditions<T, TProperty> Custom<T, TProperty>(this IRuleBuilder<T, TProperty> ruleBuilder, Action<T, TProperty, ValidationContext<T>> action)
	{
		ArgumentNullException.ThrowIfNull(action);

		// The rule itself always passes; failures come only from what the action adds to the
		// context.
		return (IRuleBuilderOptionsConditions<T, TProperty>)ruleBuilder.Must((parent, value, context) =>
		{
			action(parent, value, context);

			return true;
		});
	}

	public static IRuleBuilderOptions<T, TProperty> WithMessageAsync<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, Func<Task<string>> errorMessage)
	{
		if (errorMessage is null)
		{
			return rule;
		}

		// The message is resolved once, synchronously, when the rule is built, not per validation
		// run. A null delegate keeps the existing message.
		var message = errorMessage().GetAwaiter().GetResult();

		return rule.WithMessage(message);
	}
}
