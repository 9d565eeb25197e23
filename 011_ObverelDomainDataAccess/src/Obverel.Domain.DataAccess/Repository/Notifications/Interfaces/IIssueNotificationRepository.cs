using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;

/// <summary>
/// DataAccess for Notification related operations.
/// </summary>
public interface IIssueNotificationRepository
{
    /// <summary>
    /// Sends notifications for when an issue is submitted.
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task SendSubmitIssueNotification(SubmitIssueNotificationRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Sends the legacy notification request with an optional technician host attribute.
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task SendLegacyNotification(LegacyIssueNotificationRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Startup only. Schedules the legacy issue notification routine to start in X amount of seconds from the current time.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task LegacyNotificationSendHold(CancellationToken cancellationToken);
}
