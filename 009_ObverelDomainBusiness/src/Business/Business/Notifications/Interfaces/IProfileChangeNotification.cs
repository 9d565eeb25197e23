using Obverel.Domain.Models.User;
namespace Obverel.Domain.Business.Notifications.Interfaces;

public interface IProfileChangeNotification
{
    /// <summary>
    /// Handles notifications when a user is created or updated after the import.
    /// </summary>
    /// <param name="userId">The internal ID the updated record has</param>
    /// <param name="oldEmail">The email the user had before the import process</param>
    /// <param name="newEmail">The email the user had after the import, if it changed</param>
    /// <param name="hasPropertyChanged"></param>
    /// <param name="initiatingUser">The user that triggered the import process</param>
    Task OnProfileChange(string userId, string oldEmail, string newEmail, bool hasPropertyChanged, string initiatingUser);

    /// <summary>
    /// Based on two instances of the same user model this gets called after an import is over.
    /// Prefer this method over the one with more direct properties as this one contains all the information.
    /// </summary>
    /// <param name="newUser">The user after the import process</param>
    /// <param name="oldUser">The user as it was before the import process</param>
    Task OnProfileChange(User newUser, User oldUser);
}
