/*
 * Validates an int-id reference filter by passing its Iid to the injected int filter validator and
 * its Name to the injected string filter validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.FilterValidators
{
	public class ReferencedEntityIntIdFilterValidator : AbstractValidator<ReferencedEntityIntIdFilter>
	{
		public ReferencedEntityIntIdFilterValidator(IValidator<StringFilter> stringFilterValidator,
			IValidator<IntFilter> intFilterValidator)
		{
			RuleFor(t => t.Iid).SetValidator(intFilterValidator);
			RuleFor(t => t.Name).SetValidator(stringFilterValidator);
		}
	}
}
