/*
 * Adds restriction-specific rules to the shared filter validation: EntityType must be a defined
 * enum value, and EntityId is checked by the injected string filter validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Restrictions;

namespace Obverel.Domain.Business.Restrictions.Validators
{
    public class RestrictionsFilterValidator : FilterValidator<RestrictionFilter, RestrictionSortOptions>
    {
        public RestrictionsFilterValidator(IValidator<StringFilter> stringValidator)
        {
            RuleFor(rf => rf.EntityType).IsInEnum();
            RuleFor(rf => rf.EntityId).SetValidator(stringValidator);
        }
    }
}
