/*
 * Validates a string-id reference filter: Id and Name each go to the injected string filter
 * validator, and Iid goes to the injected int filter validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.FilterValidators
{
	public class ReferencedEntityStringIdFilterValidator : AbstractValidator<ReferencedEntityStringIdFilter>
	{
		public ReferencedEntityStringIdFilterValidator(IValidator<StringFilter> stringFilterValidator,
			IValidator<IntFilter> intFilterValidator)
		{
			RuleFor(t => t.Id).SetValidator(stringFilterValidator);
			RuleFor(t => t.Iid).SetValidator(intFilterValidator);
			RuleFor(t => t.Name).SetValidator(stringFilterValidator);
		}
	}
}
