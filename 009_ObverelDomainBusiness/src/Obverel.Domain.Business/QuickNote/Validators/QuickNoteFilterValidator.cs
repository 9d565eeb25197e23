/*
 * Validates a quick note query filter by giving each filterable field to a shared, injected
 * field-filter validator that matches its type. Integer fields use the int validator, text and
 * owner/modifier fields use the string validator, and the date fields use the date validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.Business.QuickNote.Validators;

public class QuickNoteFilterValidator : FilterValidator<QuickNoteFilter, QuickNoteSortOptions>
{
    public QuickNoteFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<IntFilter> intValidator,
        IValidator<DateFilter> dateValidator
    )
    {
        // With FluentValidation, a child validator set through SetValidator is skipped when the
        // property is null, so fields the caller leaves unset are not checked.
        RuleFor(t => t.Id).SetValidator(intValidator);
        RuleFor(t => t.Name).SetValidator(stringValidator);
        RuleFor(t => t.Snippet).SetValidator(stringValidator);
        RuleFor(t => t.OwnerId).SetValidator(stringValidator);
        RuleFor(t => t.OwnerName).SetValidator(stringValidator);
        RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
        RuleFor(t => t.ModifiedBy).SetValidator(stringValidator);
        RuleFor(t => t.ModifiedByName).SetValidator(stringValidator);
        RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
    }
}
