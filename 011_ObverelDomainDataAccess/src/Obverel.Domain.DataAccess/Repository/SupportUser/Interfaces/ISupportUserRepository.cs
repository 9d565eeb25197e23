using Obverel.Domain.Models.Authentication;
using Obverel.Domain.Models;
using Obverel.Domain.Models.SupportUser;

namespace Obverel.Domain.DataAccess.Repository.SupportUser.Interfaces;

/// <summary>
/// The members fall into two groups. One group handles the single support user:
/// DoesSupportUserExist, CreateSupportUser, EnableSupportUser and DisableSupportUser, none of which
/// take an ID. The other group handles its tokens. The caller supplies token expiry as a DateTime.
/// When no token is active, GetExpirationDate falls back to the current server time. A caller that
/// treats a time not after now as expired will therefore read the absence of a token as expiry.
/// RevokeToken works by user ID, and GetUserIdForToken works by token Guid.
/// </summary>
public interface ISupportUserRepository
{
    /// <summary>
    /// Inserts a user id and token pair to be used later by the support user.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="token"></param>
    /// <param name="expirationDate"></param>
    /// <returns></returns>
    Task<Guid> CreateToken(PasswordlessLoginBase data, Guid token, DateTime expirationDate);

    /// <summary>
    /// Drops sessions and deletes user from the credential token.
    /// </summary>
    /// <param name="userId"></param>
    Task RevokeToken(string userId);

    /// <summary>
    /// Gets the user's id assigned to the provided credential token.
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    Task<string> GetUserIdForToken(Guid token);

    /// <summary>
    /// Retrieves information about the active token.
    /// </summary>
    /// <returns>Information about the active token.</returns>
    Task<ViewActiveSupportRequest> GetActiveTokenInformation();

    /// <summary>
    /// For the support user. Increases the expiration date by 1 hour.
    /// </summary>
    /// <param name="request"></param>
    /// <param name="token"></param>
    /// <param name="expirationDate"></param>
    /// <returns></returns>
    Task ExtendToken(PasswordlessLoginBase request, Guid token, DateTime expirationDate);

    /// <summary>
    /// Searches support user requests.
    /// </summary>
    /// <param name="filter"></param>
    /// <returns></returns>
    Task<Paged<ViewSupportRequest>> SearchRequests(AdvancedSupportRequestRootFilter filter);

    /// <summary>
    /// Inserts the support user.
    /// </summary>
    /// <returns></returns>
    Task CreateSupportUser();

    /// <summary>
    /// Enables the support user.
    /// </summary>
    /// <returns></returns>
    Task EnableSupportUser();

    /// <summary>
    /// Disables the support user.
    /// </summary>
    /// <returns></returns>
    Task DisableSupportUser();

    /// <summary>
    /// Checks if there is an active token that has not yet expired.
    /// </summary>
    /// <returns></returns>
    Task<bool> DoesActiveTokenExist();

    /// <summary>
    /// Checks if the support user exists in the datastore.
    /// </summary>
    /// <returns></returns>
    Task<bool> DoesSupportUserExist();

    /// <summary>
    /// Gets the expiration date or the active token, or if one does not exist, returns the current server datetime.
    /// </summary>
    /// <returns></returns>
    Task<DateTime> GetExpirationDate();
}
