/*
 * Validates a user-defined-field filter against the stored field definitions and against its own
 * inner filter. For text, date and number values in turn, one rule checks that the Id maps to a
 * definition of that UdfType. A second rule hands the inner filter to the matching injected
 * validator. All three mapping rules share one lazily fetched definition list.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.FilterValidators
{
	public abstract class AbstractUdfFilterValidator<TUdfFilter> : AbstractValidator<TUdfFilter> where TUdfFilter : IUdfFilter
	{
		private readonly Lazy<Task<IEnumerable<UdfDefinition>>> _udfDefinitions;

		protected AbstractUdfFilterValidator(IUdfDefinitionRetrievalRepository udfDefinitionRetriever,
			IValidator<StringFilter> stringFilterValidator, IValidator<DateFilter> dateFilterValidator,
			IValidator<IntFilter> intFilterValidator)
		{
			// The default Lazy is thread-safe, so the repository is queried at most once per
			// validator instance, and that task is then reused.
			_udfDefinitions = new Lazy<Task<IEnumerable<UdfDefinition>>>(udfDefinitionRetriever.GetUdfDefinitions);

			RuleFor(filter => filter.Id).MustMapToTheCorrectUdfType<StringMatchType, List<string>, StringFilter, TUdfFilter>(
				    _udfDefinitions, UdfType.Text);
			// The When clause limits this nested validation to filters whose runtime type is the
			// string-list UdfFilter. The date and number pairs below repeat this pattern.
			RuleFor(filter => (StringFilter)GetFilter<UdfFilter<List<string>, StringMatchType>>(filter)!.Filter)
				.SetValidator(stringFilterValidator)
				.When(filter => filter is UdfFilter<List<string>, StringMatchType>);

			RuleFor(filter => filter.Id).MustMapToTheCorrectUdfType<DateMatchType, List<DateTime>, DateFilter, TUdfFilter>(
					_udfDefinitions, UdfType.Date);
			RuleFor(filter => (DateFilter)GetFilter<UdfFilter<List<DateTime>, DateMatchType>>(filter)!.Filter)
				.SetValidator(dateFilterValidator)
				.When(filter => filter is UdfFilter<List<DateTime>, DateMatchType>);

			RuleFor(filter => filter.Id).MustMapToTheCorrectUdfType<IntMatchType, List<int>, IntFilter, TUdfFilter>(
					_udfDefinitions, UdfType.Number);
			RuleFor(filter => (IntFilter)GetFilter<UdfFilter<List<int>, IntMatchType>>(filter)!.Filter)
				.SetValidator(intFilterValidator)
				.When(filter => filter is UdfFilter<List<int>, IntMatchType>);
		}

		private TOut? GetFilter<TOut>(TUdfFilter filter) where TOut : class
		{
			return filter as TOut;
		}
	}
}
