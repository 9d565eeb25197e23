/*
 * Checks a ListItemFilter by passing each per-field filter to the injected string, int or boolean
 * filter validator, and checks that any sort field is a defined enum value.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.UserDefined.List;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.List.Validators;

public class ListItemFilterValidator : AbstractValidator<ListItemFilter>
{
    public ListItemFilterValidator(IValidator<StringFilter> stringValidator, IValidator<IntFilter> intValidator, IValidator<BooleanFilter> boolValidator)
    {
        RuleFor(x => x.Id).SetValidator(intValidator);
        RuleFor(x => x.FieldId).SetValidator(intValidator);
        RuleFor(x => x.DisplayName).SetValidator(stringValidator);
        RuleFor(x => x.DisplayOrder).SetValidator(intValidator);
        RuleFor(x => x.Active).SetValidator(boolValidator);
        RuleFor(x => x.ReferenceNumber).SetValidator(intValidator);
        RuleFor(x => x.CreatedBy).SetValidator(stringValidator);
        RuleFor(x => x.ModifiedBy).SetValidator(stringValidator);
        // The When clause skips this rule when Sort is null, so Sort.Field is only read when a
        // sort is present.
        RuleFor(o => o.Sort!.Field).IsInEnum().When(o => o.Sort is not null);
    }
}
