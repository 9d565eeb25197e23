// <summary>AdvancedNextActionHistoryFilterValidator class.</summary>

using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;

namespace Obverel.Domain.Business.Issues.History.Validators;

/// <summary>
/// AdvancedNextActionHistoryFilterValidator validator.
/// </summary>
public class AdvancedNextActionHistoryFilterValidator : AdvancedFilterValidator<IssueNextActionHistoryFilter>
{
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="AdvancedNextActionHistoryFilterValidator"/> class.
    /// </summary>
    /// <param name="intFilterValidator">A validator for integer filters.</param>
    /// <param name="stringFilterValidator">A validator for string filters.</param>
    /// <param name="dateFilterValidator">A validator for date filters.</param>
    public AdvancedNextActionHistoryFilterValidator(
        IValidator<IntFilter> intFilterValidator,
        IValidator<StringFilter> stringFilterValidator,
        IValidator<DateFilter> dateFilterValidator)
    {
        // Integer filters
        this.RuleFor(f => f.Id)
            .SetValidator(intFilterValidator, ruleSets: Array.Empty<string>());

        this.RuleFor(f => f.IssueIid)
            .SetValidator(intFilterValidator, ruleSets: Array.Empty<string>());

        // String filters
        this.RuleFor(f => f.AssignedToId)
            .SetValidator(stringFilterValidator, ruleSets: Array.Empty<string>());

        // Date filters
        this.RuleFor(f => f.AssignedDate)
            .SetValidator(dateFilterValidator, ruleSets: Array.Empty<string>());

        this.RuleFor(f => f.AssignedById)
            .SetValidator(stringFilterValidator, ruleSets: Array.Empty<string>());
    }
    #endregion
}
