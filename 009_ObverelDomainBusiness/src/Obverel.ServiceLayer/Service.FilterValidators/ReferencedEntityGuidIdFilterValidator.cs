/*
 * Validates a Guid-id reference filter by passing its Iid to the injected Guid filter validator
 * and its Name to the injected string filter validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.FilterValidators
{
	public class ReferencedEntityGuidIdFilterValidator : AbstractValidator<ReferencedEntityGuidIdFilter>
	{
		public ReferencedEntityGuidIdFilterValidator(IValidator<GuidFilter> guidFilterValidator,
			IValidator<StringFilter> stringFilterValidator)
		{
			RuleFor(t => t.Iid).SetValidator(guidFilterValidator);
			RuleFor(t => t.Name).SetValidator(stringFilterValidator);
		}
	}
}
