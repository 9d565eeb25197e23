namespace Obverel.Domain.Business.Issues.Create.Interfaces;

/// <summary>
/// Issue notifications on create; registered beside its implementation <see cref="Obverel.Domain.Business.Issues.Create.IssueNotificationInteractor"/>.
/// </summary>
public interface IIssueNotificationInteractor
{
}
