/*
 * Notification email type access keyed by a string label rather than an int id. It covers paged
 * search, create, update and delete by label, and uniqueness checks of a label or of a change from
 * a current label to a new one.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.NotificationEmail;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.NotificationEmail.Interfaces
{
    public interface INotificationEmailRepository
    {
        Task<Paged<ViewNotificationEmailType>> Search(NotificationEmailTypeFilter filter);

        Task Create(CreateNotificationEmailType notificationEmailType, string initiatingUserId);

        Task Update(UpdateNotificationEmailType notificationEmailType, string initiatingUserId);

        Task DeleteAsync(string label, string initiatingUserId);

        Task<bool> IsUnique(string label);

        Task<bool> IsUnique(string currentLabel, string newLabel);

    }
}
