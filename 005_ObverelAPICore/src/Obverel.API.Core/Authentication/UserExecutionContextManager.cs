/*
 * Builds UserExecutionContext objects and accepts only the single user ID configured as the API's
 * effective user.
 */
using System;
using Obverel.Domain.Common.Security;
using Obverel.Domain.Common.Properties;
using Obverel.Resources.Globalization;

namespace Obverel.API.Core.Authentication
{
    public static class UserExecutionContextManager
    {
        #region Properties
        public static UserExecutionContext CurrentUserExecutionContext
        {
            get
            {
                // A new context is created on each read; nothing is cached between calls.
                return new UserExecutionContext(CommonSettings.Default.APIEffectiveUserID);
            }
        }
        #endregion

        #region Public Methods
        public static UserExecutionContext GetUserExecutionContextForUserID(string userID)
        {
            // Whitespace-only IDs are rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrWhiteSpace(userID))
            {
                throw new ArgumentNullException(nameof(userID));
            }

            // Any other non-blank ID fails with a localized not-authorized message that includes
            // the rejected ID.
            if (userID != CommonSettings.Default.APIEffectiveUserID)
            {
                throw new Exception(ApplicationResourceManager.GetFormattedResourceString(ApplicationResourceManager.ResourceString.UserNotAuthorizedForRole, ApplicationResourceManager.ApplicationResourceDeployment.Website, userID));
            }

            return new UserExecutionContext(userID);
        }
        #endregion
    }
}
