/*
 * Validates group search filters by adding per-field rules to the FilterValidator base, passing
 * each filterable group field to the injected validator for that field's filter type.
 */
using FluentValidation;

using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Group;

namespace Obverel.Domain.Business.Groups.Validators;

public class GroupFilterValidator : FilterValidator<GroupFilter, GroupSortOptions>
{
    public GroupFilterValidator(IValidator<StringFilter> stringValidator,
        IValidator<BooleanFilter> booleanValidator,
        IValidator<IntFilter> intValidator)
    {
        RuleFor(o => o.IsAgentOnly).SetValidator(booleanValidator);
        RuleFor(u => u.DisplayName).SetValidator(stringValidator);
        // Id is validated as a string filter, unlike PrimaryOrganizationId, which uses the int
        // validator.
        RuleFor(u => u.Id).SetValidator(stringValidator);
        RuleFor(u => u.IsActive).SetValidator(booleanValidator);
        RuleFor(u => u.IsRoundRobin).SetValidator(booleanValidator);
        RuleFor(u => u.PrimaryOrganizationId).SetValidator(intValidator);
    }
}
