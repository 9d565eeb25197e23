// <summary>RootNextActionHistoryFilterValidator class.</summary>

using FluentValidation;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;

namespace Obverel.Domain.Business.Issues.History.Validators;

/// <summary>
/// RootNextActionHistoryFilterValidator validator.
/// </summary>
public class RootNextActionHistoryFilterValidator : AdvancedRootFilterValidator<IssueNextActionHistoryRootFilter, IssueNextActionHistoryFilter, IssueNextActionHistorySortOptions>
{
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="RootNextActionHistoryFilterValidator"/> class.
    /// </summary>
    /// <param name="advancedFilterValidator">A validator for advanced filters.</param>
    public RootNextActionHistoryFilterValidator(IValidator<IssueNextActionHistoryFilter> advancedFilterValidator)
        : base(advancedFilterValidator)
    {
    }
    #endregion
}
