/*
 * Validates the filter for listing groups a quick note can be shared with. Each field is given to
 * an injected field-filter validator that matches its type: int, string or boolean. The string
 * validator comes in through a parameter named stringFilter.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.Business.QuickNote.Validators;

public class QuickNoteShareWithGroupFilterValidator : FilterValidator<QuickNoteShareWithGroupFilter, QuickNoteShareWithGroupSortOptions>
{
    public QuickNoteShareWithGroupFilterValidator(
        IValidator<IntFilter> intValidator,
        IValidator<BooleanFilter> booleanValidator,
        IValidator<StringFilter> stringFilter
    )
    {
        RuleFor(r => r.QuickNoteId).SetValidator(intValidator);
        RuleFor(r => r.ShareId).SetValidator(intValidator);
        // GroupId and Id are filtered as strings, while PrimaryOrganizationId is an integer
        // filter.
        RuleFor(r => r.GroupId).SetValidator(stringFilter);
        RuleFor(r => r.GroupDisplayName).SetValidator(stringFilter);
        RuleFor(r => r.GroupIdOrDisplayName).SetValidator(stringFilter);
        RuleFor(r => r.Id).SetValidator(stringFilter);
        RuleFor(r => r.DisplayName).SetValidator(stringFilter);
        RuleFor(r => r.PrimaryOrganizationId).SetValidator(intValidator);
        // IsActive and IsShared are boolean filters, so they use the boolean validator.
        RuleFor(r => r.IsActive).SetValidator(booleanValidator);
        RuleFor(r => r.IsShared).SetValidator(booleanValidator);
    }
}
