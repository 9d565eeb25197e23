using Obverel.Domain.Models;

namespace Obverel.ApiV2.Core.Authentication.Interfaces
{
    public interface IAPIUserAuthorizationInteractor
    {
        /// <summary>
        /// Check that user exists, has a valid license, has the appropriate permission, and is active.
        /// Also check that Use_Public_API is enabled AND that the API is Installed.
        /// </summary>
        /// <param name="userId">Given UserId.</param>
        /// <returns>Failure if anything is wrong.</returns>
        ServiceLayerResponse ValidateUserApiAccess(string userId);
    }
}
