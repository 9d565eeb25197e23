/*
 * Validates the filter for listing users a quick note can be shared with. It builds on
 * ShareWithFilterValidator, which receives the int and boolean validators. It then adds rules for
 * the note, the share, the user identity fields and IsShared.
 */
using FluentValidation;
using Obverel.Domain.Business.ShareWith;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.Business.QuickNote.Validators;

public class QuickNoteShareWithUserFilterValidator : ShareWithFilterValidator<QuickNoteShareWithUserFilter, QuickNoteShareWithUserSortOptions>
{
    public QuickNoteShareWithUserFilterValidator(
        IValidator<IntFilter> intValidator,
        IValidator<BooleanFilter> booleanValidator,
        IValidator<StringFilter> stringFilter
    ) : base(intValidator, booleanValidator)
    {
        RuleFor(r => r.QuickNoteId).SetValidator(intValidator);
        RuleFor(r => r.ShareId).SetValidator(intValidator);
        RuleFor(r => r.UserId).SetValidator(stringFilter);
        RuleFor(r => r.UserDisplayName).SetValidator(stringFilter);
        // UserIdOrDisplayName is checked as its own string filter, apart from UserId and
        // UserDisplayName.
        RuleFor(r => r.UserIdOrDisplayName).SetValidator(stringFilter);
        RuleFor(r => r.IsShared).SetValidator(booleanValidator);
    }
}
