namespace Obverel.Domain.Business.Issues.UserDefined.List.Interfaces;

/// <summary>
/// Multi-select list operations for the user-defined fields of scheduled issues.
/// </summary>
public interface IScheduledIssueMultiSelectListInteractor : IMultiSelectListInteractor
{
}
