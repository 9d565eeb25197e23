using System.Collections.Generic;
using System.Linq.Expressions;

using FluentValidation;

namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;

/// <summary>
/// Contains fluent validation extensions related to validation collections.
/// </summary>
public static class ValidatorsForCollections
{
	/// <summary>
	/// Validates that a collection does not contain a specified item.
	/// </summary>
	/// <typeparam name="T">The type of the class containing the collection.</typeparam>
	/// <typeparam name="TItem">The type of items in the collection.</typeparam>
	/// <param name="ruleBuilder">Fluent validation rule builder.</param>
	/// <param name="itemSelector">Selects a collection item from <typeparamref name="T"/>.</param>
	/// <param name="condition">When provided, the validation will only run when the condition is true.</param>
	public static IRuleBuilderOptions<T, IEnumerable<TItem>> CollectionDoesNotContainItem<T, TItem>(
		this IRuleBuilder<T, IEnumerable<TItem>> ruleBuilder,
		Expression<Func<T, TItem>> itemSelector,
		Func<T, bool>? condition = null)
	{
		// Both branches build the same rule; the only difference is the When condition, and
		// without one the rule always runs.
		if (condition is null)
		{
			return ruleBuilder.Must((rootObject, property, context) =>
			{
				// The item to exclude is read from the root object on each run, so it can differ
				// per validated instance.
				return AddCollectionDoesNotContainItemRule(property, itemSelector.Compile()(rootObject), context, itemSelector);
			}).WithMessage("{PropertyName} cannot contain '{ItemPropertyName}'.");
		}
		else
		{
			return ruleBuilder.Must((rootObject, property, context) =>
			{
				return AddCollectionDoesNotContainItemRule(property, itemSelector.Compile()(rootObject), context, itemSelector);
			}).When(condition).WithMessage("{PropertyName} cannot contain '{ItemPropertyName}'.");
		}
	}

	private static bool AddCollectionDoesNotContainItemRule<T, TItem>(IEnumerable<TItem> collection, TItem itemToExclude, ValidationContext<T> context, Expression<Func<T, TItem>> itemSelector)
	{
		// A null collection passes; rejecting null needs a separate rule.
		if (collection is null)
		{
			return true;
		}

		var itemName = GetPropertyName(itemSelector);
		context.MessageFormatter.AppendArgument("ItemPropertyName", itemName);

		// Contains uses the item type's default equality, so reference types compare by reference
		// unless they override Equals.
		return !collection.ToList().Contains(itemToExclude);	// Actually run the check
	}

	/// <summary>
	/// Handles x =&gt; x.Prop and converted members such as x =&gt; (object)x.Prop; any other shape
	/// is reported as "item".
	/// </summary>
	private static string GetPropertyName<T, TItem>(Expression<Func<T, TItem>> expression)
	{
		if (expression.Body is MemberExpression directMemberExpression)
		{
			return directMemberExpression.Member.Name;
		}

		if (expression.Body is UnaryExpression unaryExpression && unaryExpression.Operand is MemberExpression memberExpression)
		{
			return memberExpression.Member.Name;
		}

		return "item";
	}
}
