/*
 * Result of an Active Directory user import, holding the imported user, a success flag and a
 * message.
 */
using Obverel.Domain.DataAccess.Models.Legacy.Users;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class ActiveDirectoryResult
    {
        public IemUser IemUser { get; set; }
        public bool WasImportSuccessful { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Only the message is required. Omitting the other arguments gives a failed result with a
        /// null user.
        /// </summary>
        public ActiveDirectoryResult(string message, IemUser iemUser = null, bool wasSuccess = false)
        {
            IemUser = iemUser;
            WasImportSuccessful = wasSuccess;
            ErrorMessage = message;
        }
    }
}
