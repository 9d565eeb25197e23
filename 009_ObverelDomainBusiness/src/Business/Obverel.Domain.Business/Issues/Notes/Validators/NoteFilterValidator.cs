/*
 * Declares FluentValidation rules for a note filter: each field filter goes to the injected
 * validator for its kind, and Id and IssueNumber values must be positive. A PageSize of 0 is
 * exempt, so only a nonzero size must fall within 1 to 100 (150 fails, 0 passes). The issue number
 * requirement sits in a named rule set that applies only when a caller asks for it.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Notes;

namespace Obverel.Domain.Business.Issues.Notes.Validators;

/// <summary>
/// Validator for Note filter.
/// </summary>
public class NoteFilterValidator : FilterValidator<NoteFilter, NoteSortOptions>
{
    /// <summary>
    /// Each injected validator is reused for every property of its kind, so changing the string
    /// filter rules affects CreatedBy, ModifiedBy and NoteText alike.
    /// </summary>
    public NoteFilterValidator(IValidator<IntFilter> intFilterValidator,
                                IValidator<StringFilter> stringFilterValidator,
                                IValidator<BooleanFilter> booleanFilterValidator,
                                IValidator<FloatFilter> floatFilterValidator,
                                IValidator<DateFilter> dateFilterValidator)
    {
        //ID filter rules
        RuleFor(n => n.Id)
            .SetValidator(intFilterValidator);

        // The When guard skips this rule when there is no Id filter, since reading Id.Values would
        // otherwise dereference null.
        RuleForEach(n => n.Id.Values)
            .GreaterThan(0)
            .When(n => n.Id != null);

        //IssueNumber filter rules
        RuleFor(n => n.IssueNumber)
            .SetValidator(intFilterValidator);

        // Same guard as for Id: with no IssueNumber filter there are no values to check.
        RuleForEach(n => n.IssueNumber.Values)
            .GreaterThan(0)
            .When(n => n.IssueNumber != null);

        //BooleanFilter rules
        RuleFor(n => n.IsDescription)
            .SetValidator(booleanFilterValidator);

        RuleFor(n => n.IsPrivate)
            .SetValidator(booleanFilterValidator);

        RuleFor(n => n.IsRichText)
            .SetValidator(booleanFilterValidator);

        //FloatFilter rules
        RuleFor(n => n.NoteTime)
            .SetValidator(floatFilterValidator);

        //StringFilter rules
        RuleFor(n => n.CreatedBy)
            .SetValidator(stringFilterValidator);

        //DateFilter rules
        RuleFor(n => n.CreatedDate)
            .SetValidator(dateFilterValidator);

        //StringFilter rules
        RuleFor(n => n.ModifiedBy)
            .SetValidator(stringFilterValidator);

        //DateFilter rules
        RuleFor(n => n.ModifiedDate)
            .SetValidator(dateFilterValidator);

        //StringFilter rules
        RuleFor(n => n.NoteText)
            .SetValidator(stringFilterValidator);

        //DateFilter rules
        RuleFor(n => n.StartDate)
            .SetValidator(dateFilterValidator);

        //DateFilter rules
        RuleFor(n => n.StopDate)
            .SetValidator(dateFilterValidator);

        //PageSize rules
        RuleFor(n => n.PageSize)
            .InclusiveBetween(1, 100)
            .When(n => n.PageSize != 0);

        //validation rules used when a user is retrieving notes
        RuleSet("NotesGet", () =>
        {
            // Runs only when validation is invoked with the NotesGet rule set, so a note retrieval
            // without an issue number fails while validation without that rule set does not check
            // it.
            RuleFor(n => n.IssueNumber)
                .NotNull();
        });
    }
}
