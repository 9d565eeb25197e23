namespace Obverel.Domain.Business.Issues.UserDefined.List.Interfaces;

/// <summary>
/// Multi-select list operations for the user-defined fields of issue templates.
/// </summary>
public interface IIssueTemplateMultiSelectListInteractor : IMultiSelectListInteractor
{
}
