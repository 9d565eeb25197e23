using Obverel.Domain.Models.Email.Notification;

namespace Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;

/// <summary>
/// DataAccess for Notification related operations.
/// </summary>
public interface IEmailNotificationRepository
{
    /// <summary>
    /// Creates a new notification entry.
    /// </summary>
    /// <param name="emailNotification"></param>
    /// <returns></returns>
    Task Create(CreateEmailNotification emailNotification);
}
