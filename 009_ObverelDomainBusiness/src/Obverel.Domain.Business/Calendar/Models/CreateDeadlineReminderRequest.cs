namespace Obverel.Domain.Business.Calendar.Models;

/// <summary>
/// Request handed to <see cref="Interfaces.ICreateIssueDeadlineReminderInteractor.Create"/>.
/// No caller reads its values yet.
/// </summary>
public class CreateDeadlineReminderRequest
{
}
