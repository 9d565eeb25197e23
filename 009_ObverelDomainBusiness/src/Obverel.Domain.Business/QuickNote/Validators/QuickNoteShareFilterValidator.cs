/*
 * Validates a quick note share query filter, one field-filter validator per field. Note and
 * share-target Ids use the int validator, owner and sharer names and Ids use the string validator,
 * and SharedDate uses the date validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.Business.QuickNote.Validators;

public class QuickNoteShareFilterValidator : FilterValidator<QuickNoteShareFilter, QuickNoteShareSortOptions>
{
    public QuickNoteShareFilterValidator(IValidator<StringFilter> stringValidator, IValidator<IntFilter> intValidator, IValidator<DateFilter> dateValidator)
    {
        RuleFor(t => t.Id).SetValidator(intValidator);
        // QuickNoteId and ShareWithIid are integer filters, but QuickNoteOwnerId and SharedBy are
        // string filters.
        RuleFor(t => t.QuickNoteId).SetValidator(intValidator);
        RuleFor(t => t.QuickNoteOwnerId).SetValidator(stringValidator);
        RuleFor(t => t.QuickNoteName).SetValidator(stringValidator);
        RuleFor(t => t.ShareWithIid).SetValidator(intValidator);
        RuleFor(t => t.ShareWithName).SetValidator(stringValidator);
        RuleFor(t => t.SharedDate).SetValidator(dateValidator);
        RuleFor(t => t.SharedBy).SetValidator(stringValidator);
        RuleFor(t => t.SharedByName).SetValidator(stringValidator);
    }
}
