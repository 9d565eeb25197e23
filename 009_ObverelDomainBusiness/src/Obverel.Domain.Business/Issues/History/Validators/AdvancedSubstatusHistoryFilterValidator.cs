// <summary>AdvancedSubstatusHistoryFilterValidator class.</summary>

using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;

namespace Obverel.Domain.Business.Issues.History.Validators;

/// <summary>
/// AdvancedSubstatusHistoryFilterValidator validator.
/// </summary>
public class AdvancedSubstatusHistoryFilterValidator : AdvancedFilterValidator<IssueSubstatusHistoryFilter>
{
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="AdvancedSubstatusHistoryFilterValidator"/> class.
    /// </summary>
    /// <param name="intFilterValidator">A validator for integer filters.</param>
    /// <param name="stringFilterValidator">A validator for string filters.</param>
    /// <param name="dateFilterValidator">A validator for date filters.</param>
    public AdvancedSubstatusHistoryFilterValidator(
        IValidator<IntFilter> intFilterValidator,
        IValidator<StringFilter> stringFilterValidator,
        IValidator<DateFilter> dateFilterValidator)
    {
        // Integer filters
        this.RuleFor(f => f.Id)
            .SetValidator(intFilterValidator, ruleSets: Array.Empty<string>());

        this.RuleFor(f => f.IssueIid)
            .SetValidator(intFilterValidator, ruleSets: Array.Empty<string>());

        this.RuleFor(f => f.SubstatusIid)
            .SetValidator(intFilterValidator, ruleSets: Array.Empty<string>());

        // String filters
        this.RuleFor(f => f.ModifiedById)
            .SetValidator(stringFilterValidator, ruleSets: Array.Empty<string>());

        // Date filters
        this.RuleFor(f => f.ModifiedDate)
            .SetValidator(dateFilterValidator, ruleSets: Array.Empty<string>());
    }
    #endregion
}
