/*
 * Keeps the user name passed at construction and exposes the execution-context method ID. That ID
 * is read from CommonSettings.Default on every access instead of being copied when the object is
 * built.
 */
using Obverel.Domain.Common.Properties;

namespace Obverel.Domain.Common.Security
{
    public class UserExecutionContext
    {
        #region Required Fields
        // The text username identifier of the current user
        private readonly string userID;
        #endregion

        public UserExecutionContext(string userID)
        {
            this.userID = userID;
        }

        public string UserID
        {
            get { return userID; }
        }

        public int ExecutionContextMethodID
        {
            get { return Properties.CommonSettings.Default.ExecutionContextMethodID; }
        }
    }
}
