/*
 * Checks a user-defined-field issue filter by sending each field kind's list of entries to the
 * validator for that kind's value type. Each kind is an optional collection: a null collection
 * skips its rules, and otherwise each element's Filter goes to the injected validator, with errors
 * reported per element. Several kinds share one validator: text, large text and hyperlink use the
 * string rules, list and number use the integer rules, and associated-issue and multi-select use
 * the referenced-ID collection rules.
 */
#nullable disable
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Search.Validators;

public class IssueUdfFilterValidator : AbstractValidator<IssueUdfFilter>
{
	public IssueUdfFilterValidator(IValidator<IntFilter> intFilterValidator, 
		IValidator<StringFilter> stringFilterValidator, 
		IValidator<BooleanFilter> booleanFilterValidator,
		IValidator<DateFilter> dateFilterValidator,
		IValidator<FloatFilter> floatFilterValidator,
		IValidator<ReferencedEntityIntIdCollectionFilter> referencedEntityIntIdCollectionFilterValidator)
	{
		#region Text
		When(t => t.Text != null, () =>
		{
			// Each element is validated on its own, so an empty collection yields no errors.
			RuleForEach(t => t.Text)
				.ChildRules(text => {
					text.RuleFor(x => x.Filter)
						.SetValidator(stringFilterValidator);
				});
		});
		#endregion

		#region LargeText
		When(t => t.LargeText != null, () =>
		{
			RuleForEach(t => t.LargeText)
				.ChildRules(text =>
				{
					text.RuleFor(x => x.Filter)
						.SetValidator(stringFilterValidator);
				});
		});
		#endregion

		#region List
		// List entries are filtered by integer values, so they use the integer rules and not the
		// string ones.
		When(t => t.List != null, () =>
		{
			RuleForEach(t => t.List)
				.ChildRules(text =>
				{
					text.RuleFor(x => x.Filter)
						.SetValidator(intFilterValidator);
				});
		});
		#endregion

		#region Date
		When(t => t.Date != null, () =>
		{
			RuleForEach(t => t.Date)
				.ChildRules(text =>
				{
					text.RuleFor(x => x.Filter)
						.SetValidator(dateFilterValidator);
				});
		});
		#endregion

		#region Decimal 
		// Decimal entries use the float filter rules.
		When(t => t.Decimal != null, () =>
		{
			RuleForEach(t => t.Decimal)
				.ChildRules(text =>
				{
					text.RuleFor(x => x.Filter)
						.SetValidator(floatFilterValidator);
				});
		});
		#endregion

		#region Number
		When(t => t.Number != null, () =>
		{
			RuleForEach(t => t.Number)
				.ChildRules(text =>
				{
					text.RuleFor(x => x.Filter)
						.SetValidator(intFilterValidator);
				});
		});
		#endregion

		#region YesNo
		When(t => t.YesNo != null, () =>
		{
			RuleForEach(t => t.YesNo)
				.ChildRules(text =>
				{
					text.RuleFor(x => x.Filter)
						.SetValidator(booleanFilterValidator);
				});
		});
		#endregion

		#region Hyperlink
		When(t => t.Hyperlink != null, () =>
		{
			RuleForEach(t => t.Hyperlink)
				.ChildRules(text =>
				{
					text.RuleFor(x => x.Filter)
						.SetValidator(stringFilterValidator);
				});
		});
		#endregion

		#region AssociatedIssue
		When(t => t.AssociatedIssue != null, () =>
		{
			RuleForEach(t => t.AssociatedIssue)
				.ChildRules(text =>
				{
					text.RuleFor(x => x.Filter)
						.SetValidator(referencedEntityIntIdCollectionFilterValidator);
				});
		});
		#endregion

		#region MultiSelect
		// Multi-select entries share the referenced-ID collection rules with associated issues.
		When(t => t.MultiSelect != null, () =>
		{
			RuleForEach(t => t.MultiSelect)
				.ChildRules(text =>
				{
					text.RuleFor(x => x.Filter)
						.SetValidator(referencedEntityIntIdCollectionFilterValidator);
				});
		});
		#endregion
	}
}
