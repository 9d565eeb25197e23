// <summary>RootSubstatusHistoryFilterValidator class.</summary>

using FluentValidation;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;

namespace Obverel.Domain.Business.Issues.History.Validators;

/// <summary>
/// RootSubstatusHistoryFilterValidator validator.
/// </summary>
public class RootSubstatusHistoryFilterValidator : AdvancedRootFilterValidator<IssueSubstatusHistoryRootFilter, IssueSubstatusHistoryFilter, IssueSubstatusHistorySortOptions>
{
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="RootSubstatusHistoryFilterValidator"/> class.
    /// </summary>
    /// <param name="advancedFilterValidator">A validator for advanced filters.</param>
    public RootSubstatusHistoryFilterValidator(IValidator<IssueSubstatusHistoryFilter> advancedFilterValidator)
        : base(advancedFilterValidator)
    {
    }
    #endregion
}
