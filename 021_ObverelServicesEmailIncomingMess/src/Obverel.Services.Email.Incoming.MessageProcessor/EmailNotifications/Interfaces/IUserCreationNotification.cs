/*
 * Contract for notifying about a new user, with a send flag and the template id to use.
 */
using Obverel.Domain.DataAccess.Models.Legacy.Users;

namespace Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications;

public interface IUserCreationNotification
{
    Task SendForNewUser(IemUser iemUser, bool shouldSendNewUserEmail, string templateId);
}
